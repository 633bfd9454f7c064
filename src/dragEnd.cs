/*
 * Drives a multi-block piece: tap rotates it, touchBegin lifts it beside the finger, touchOver
 * returns it to its slot after a release at the press point, and over tries to drop it on the
 * shared grid. The drop is all-or-nothing. Every child block must land on a free cell inside the
 * 9x9 board before any block is written to grid.Grid and snapped. A placed piece scores 1 per
 * block, calls manager oneStep and init, frees its slot in manager.bricks and loses its touch
 * components.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

public class dragEnd : MonoBehaviour {
    bool isPlaced;
    Vector3 position;
    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y,
            Mathf.Abs(transform.position.z - cam.transform.position.z)));
    }

    /// <summary>
    /// Turns the piece by -90 degrees about the z axis.
    /// </summary>
    public void tap()
    {
        transform.Rotate(new Vector3(0f,0f,-90f));
    }
    public void touchBegin()
    {
        Gesture gesture = EasyTouch.current;
        // Stores the press point so that touchOver can detect a release with no movement.
        position = GetWorldPos(gesture.position);
        if(manager.hand==0)
        transform.position = GetWorldPos(gesture.position) + new Vector3(0.5f, 0.5f, 0f);
        else
            transform.position = GetWorldPos(gesture.position) + new Vector3(-0.5f, 0.5f, 0f);
    }
    public void touch()
    {
    }
    public void touchOver()
    {
        // This is exact Vector3 equality, so any movement between press and release skips the
        // return to the slot.
        if (GetWorldPos(EasyTouch.current.position) == position)
        {


            for (int i = 0; i < 2; i++)
            {
                if (manager.bricks[i] == gameObject)
                {
                    transform.position = manager.position[i];
                }
            }

        }
    }
    void Start()
    {
        isPlaced = false;
    }

	
    public void over()
    {
       Transform[] transforms= GetComponentsInChildren<Transform>();
        // The loop starts at 1 to skip the parent's own transform and test only the child blocks.
        for (int i = 1;  i < transforms.Length; i++)
        {
           
                // Uses the same 0.53-unit cell rounding as elsewhere: a block at y 4.0 gives 7.55,
                // which rounds to row 8.
                int x = System.Convert.ToInt16(transforms[i].position.x / 0.53f);
                int y = System.Convert.ToInt16(transforms[i].position.y / 0.53f);
            if (x < 0|| x > 8 || y < 0|| y > 8 ||grid.Grid[x, y] != null)
            {
                GameObject.Find("scriptHolder").GetComponent<manager>().error();
                for (int j = 0; j < 2; j++)
                {
                    if (manager.bricks[j] == gameObject)
                    {
                        transform.position = manager.position[j];
                    }
                }
                // Checking stops at the first failed block, so no part of the piece is written to
                // the grid.
                break;
            }
            else
            {
                // Blocks are written only once the last child has passed, which means every
                // earlier child passed too.
                if(i==transforms.Length-1)
                {
                    for(int j=1;j<transforms.Length;j++)
                    {
                        GameObject.Find("scriptHolder").GetComponent<manager>().addScore(1);
                        int x1 = System.Convert.ToInt16(transforms[j].position.x / 0.53f);
                        int y1 = System.Convert.ToInt16(transforms[j].position.y / 0.53f);
                        grid.Grid[ x1, y1] = transforms[j];
                        transforms[j].position = new Vector3(x1 * 0.53f,
                            y1 * 0.53f,-0.5f);
                        isPlaced = true;
                    }
                 
                }
            }
        }
        // isPlaced stays false if any block is rejected or if the piece has no children.
        if(isPlaced)
        {
            GameObject.Find("scriptHolder").GetComponent<manager>().oneStep();
            for (int i = 0; i < 2; i++)
            {
                if (manager.bricks[i] == gameObject)
                {
                    manager.bricks[i] = null;
                }
            }
            GameObject.Find("scriptHolder").GetComponent<manager>().init();
            // Removing the drag, tap and long-tap components keeps the placed piece from being
            // moved again.
            Destroy(gameObject.GetComponent<QuickDrag>());
            Destroy(gameObject.GetComponent<QuickTap>());
            QuickLongTap[] quickLongTaps = gameObject.GetComponents<QuickLongTap>();
            foreach(QuickLongTap quick in quickLongTaps)
            {
                Destroy(quick);
            }
        }
    }
    void Update () {
	}
}
