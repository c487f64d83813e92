/*
 * TagFunc pairs a tag string with a CmdFunc callback.
 */
using UnityEngine;

public struct TagFunc
{
    public string Tag;
    public CmdFunc Func;
    public TagFunc(string _tag, CmdFunc _func)
    {
        Tag = _tag;
        Func = _func;
    }
}
