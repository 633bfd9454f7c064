/*
 * Handles a one-cell bomb piece that is dragged from one of the two slots in manager.bricks.
 * touchBegin keeps it beside the finger, touchOver sends it back to its slot, and over tries to
 * drop it on the shared grid. A valid drop clears the 3x3 block of cells around the landing cell,
 * scoring 2 for each cleared cell. The bomb's own cell is part of that block, so the bomb is
 * cleared too. The drop then frees its slot and calls manager init.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

public class bomb : MonoBehaviour {
    bool isPlaced;
    Vector3 position;
    /// <summary>
    /// Projects the screen point onto the plane at the piece's own distance from the camera, so the
    /// dragged piece keeps its z.
    /// </summary>
    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y,
            Mathf.Abs(transform.position.z - cam.transform.position.z)));
    }
    public void touchBegin()
    {
        Gesture gesture = EasyTouch.current;
        // When manager.hand is 0 the piece sits 0.5 units right of and above the finger; otherwise
        // it sits 0.5 left and above.
        if (manager.hand == 0)
        {
            transform.position = GetWorldPos(gesture.position) + new Vector3(0.5f, 0.5f, 0f);

        }
        else
        {
            transform.position = GetWorldPos(gesture.position) + new Vector3(-0.5f, 0.5f, 0f);

        }

    }
    public void touchOver()
    {

        for (int i = 0; i < 2; i++)
        {
            if (manager.bricks[i] == gameObject)
            {
                transform.position = manager.position[i];
            }
        }

    }
    public void over()
    {
        // Index 1 skips the object's own transform, which GetComponentsInChildren returns first.
        // Cells are 0.53 units wide and ToInt16 rounds, so x 1.6 gives 3.02 and cell 3.
        int x = System.Convert.ToInt16(GetComponentsInChildren<Transform>()[1]
           .position.x / 0.53f);
        int y = System.Convert.ToInt16(GetComponentsInChildren<Transform>()[1]
            .position.y / 0.53f);
        // If the drop lands off the 9x9 board or on an occupied cell, it is rejected and the bomb
        // goes back to its slot position.
        if (x<0||x>8||y<0||y>8||grid.Grid[x, y] != null)
        {
            GameObject.Find("scriptHolder").GetComponent<manager>().error();
            for (int i = 0; i < 2; i++)
            {
                if (manager.bricks[i] == gameObject)
                {
                    transform.position = manager.position[i];
                }
            }
  
        }
        else
        {
            
            grid.Grid[x, y] = transform;
            transform.position = new Vector3(x * 0.53f,
                y * 0.53f, -0.5f);
        // The 0..8 check lets a bomb on an edge or corner clear only the cells that exist.
        for (int i = x - 1; i < x + 2; i++)
        {
            for (int j = y - 1; j < y + 2; j++)
            {
                    if (i >= 0 && i <= 8 && j >= 0 && j <= 8)
                    {
                        if (grid.Grid[i, j] != null)
                        {
                            grid.Grid[i, j].DOScale(Vector3.zero, 0.5f);
                           GameObject.Find("scriptHolder").GetComponent<manager>().
                                    addScore(2);
                        StartCoroutine(GameObject.Find("scriptHolder").GetComponent<manager>()
                                .destroy(0.5f, grid.Grid[i, j].gameObject));
                            // The cell is emptied at once, while its object is still shrinking, so
                            // later grid checks already see it as free.
                            grid.Grid[i, j] = null;
                        }
                         

                    }
                }
        }

        // Only the slot holding this object is emptied, and init is called after that.
        for (int i = 0; i < 2; i++)
        {
            if (manager.bricks[i] == gameObject)
            {
                manager.bricks[i] = null;
            }
        }
            GameObject.Find("scriptHolder").GetComponent<manager>().init();
        }
    }
}
