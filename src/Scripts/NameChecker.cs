/*
 * Checks a name against the word list in the Resources text asset Languages/ngword, returning true
 * when the name contains any non-empty line of it as a case-sensitive substring.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;

public class NameChecker
{
    public static bool CheckName(string name)
    {
        TextAsset file_text = Resources.Load("Languages/ngword", typeof(TextAsset)) as TextAsset;
       
        List<string> list = new List<string>();

        using (var reader = new StringReader(file_text.text))
        {
            // Blank lines are kept in the list, but the match below skips them.
            while (0 < reader.Peek())
            {
                list.Add(reader.ReadLine());
            }
        }

        var isNg = false;

        foreach (var item in list)
        {
            if (!string.IsNullOrEmpty(item) && name.Contains(item))
            {
                isNg = true;
                break;
            }
        }

        // The asset is unloaded on every call, so each check loads and reads the whole list again.
        Resources.UnloadAsset(file_text);

        return isNg;
    }
}
