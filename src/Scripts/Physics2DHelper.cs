/*
 * Tests whether a pointer is over a given 2D collider, seen through a camera. IsContainsTouch only
 * counts touches that began this frame and a left mouse press this frame, while IsContains accepts
 * any current touch and the current mouse position. Each point is turned into a world point by the
 * camera, must pass LayerHelper.Equal for the object and the camera's culling mask, and must lie
 * inside the collider. With checkOverlap set, the collider must also be the one
 * Physics2D.OverlapPoint returns there, so another collider at that point blocks the hit. The
 * shorter overloads use the collider's own game object.
 */
using UnityEngine;

public static class Physics2DHelper
{
    public static bool IsContainsTouch(Collider2D box, GameObject thisGameObject, Camera viewCamera, bool checkOverlap = true)
    {
        bool result = false;
        // Touches are only read when multi-touch is enabled; the mouse check below runs either way
        // when no touch matched.
        if (Input.multiTouchEnabled)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase != TouchPhase.Began)
                {
                    continue;
                }
                var touchPosition = viewCamera.ScreenToWorldPoint(touch.position);
                if (LayerHelper.Equal(thisGameObject, viewCamera.cullingMask) && box.OverlapPoint(touchPosition))
                {
                    if (!checkOverlap) { return true; }
                    // If another collider is returned at this point, the loop goes on to the next
                    // touch.
                    if (Physics2D.OverlapPoint(touchPosition) == box) { return true; }
                }
            }
        }

        if (!result && Input.GetMouseButtonDown(0))
        {
            var touchPosition = viewCamera.ScreenToWorldPoint(Input.mousePosition);
            if (LayerHelper.Equal(thisGameObject, viewCamera.cullingMask) && box.OverlapPoint(touchPosition))
            {
                if (!checkOverlap) { return true; }
                if (Physics2D.OverlapPoint(touchPosition) == box) { return true; }
            }
        }
        return false;
    }

    public static bool IsContainsTouch(Collider2D box, Camera viewCamera, bool checkOverlap = true)
    {
        return IsContainsTouch(box, box.gameObject, viewCamera, checkOverlap);
    }

    public static bool IsContains(Collider2D box, Camera viewCamera, bool checkOverlap = true)
    {
        return IsContains(box, box.gameObject, viewCamera, checkOverlap);
    }

    public static bool IsContains(Collider2D box, GameObject thisGameObject, Camera viewCamera, bool checkOverlap = true)
    {
        bool result = false;
        if (Input.multiTouchEnabled)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                var touchPosition = viewCamera.ScreenToWorldPoint(touch.position);
                if (LayerHelper.Equal(thisGameObject, viewCamera.cullingMask) && box.OverlapPoint(touchPosition))
                {
                    if (!checkOverlap) { return true; }
                    if (Physics2D.OverlapPoint(touchPosition) == box) { return true; }
                }
            }
        }

        // Input.mousePosition is read with no button check, so a pointer merely resting over the
        // collider counts.
        if (!result)
        {
            var touchPosition = viewCamera.ScreenToWorldPoint(Input.mousePosition);
            if (LayerHelper.Equal(thisGameObject, viewCamera.cullingMask) && box.OverlapPoint(touchPosition))
            {
                if (!checkOverlap) { return true; }
                if (Physics2D.OverlapPoint(touchPosition) == box) { return true; }
            }
        }
        return false;
    }
}
