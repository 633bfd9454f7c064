/*
 * Shared static 9x9 board of placed transforms; null marks an empty cell.
 */
using UnityEngine;

public class grid : MonoBehaviour {
    public static Transform[,] Grid= new Transform[9,9];

}
