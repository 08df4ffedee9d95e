/*
 * Splits the text into lines and parses each "fileName,type,stage" line into a FirstConfigStruct.
 * Stage 1 goes to the first list and every other stage to the second, so "a.lua,4,2" lands in the
 * second list.
 */
using System.Collections.Generic;

/// <summary>
/// The "first" config: one line a config file, "fileName,type,stage".
/// </summary>
public class FirstConfigData : IConfigDataBase
{
    private List<FirstConfigStruct> firstList = new List<FirstConfigStruct>();
    private List<FirstConfigStruct> secondList = new List<FirstConfigStruct>();

    public FirstConfigData(string text)
    {
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            // Trim strips the '\r' of CRLF line ends, so the last field still parses as an int.
            string[] s = lines[i].Trim().Split(',');
            // Blank lines and lines with fewer than three fields are skipped; fields past the
            // third are ignored.
            if (s.Length < 3)
            {
                continue;
            }
            FirstConfigStruct fcs = new FirstConfigStruct();
            fcs.fileName = s[0];
            // int.Parse throws on a non-numeric type or stage, which aborts the whole parse.
            fcs.type = int.Parse(s[1]);
            fcs.stage = int.Parse(s[2]);
            (fcs.stage == 1 ? firstList : secondList).Add(fcs);
        }
    }

    public List<FirstConfigStruct> getFirstFileList()
    {
        return firstList;
    }

    public List<FirstConfigStruct> getSecondFileList()
    {
        return secondList;
    }
}
