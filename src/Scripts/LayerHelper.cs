/*
 * Tests a GameObject's layer bit against a layer mask; a null object gives false.
 */
using UnityEngine;

public static class LayerHelper
{
    // オブジェクトのレイヤーがマスクに含まれるか
    public static bool Equal(GameObject gameObject, int layerMask)
    {
        return gameObject != null && (layerMask & (1 << gameObject.layer)) != 0;
    }
}
