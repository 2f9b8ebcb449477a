/*
 * Turns a CSV text asset into a list of rows, each a dictionary that maps a header name to an int,
 * float or string value, and appends numbered result rows to a CSV file under persistent storage.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CSVReader {
	/// <summary>
	/// Splits on a comma only when an even number of quotes follows it, so commas inside quotes
	/// stay in the field: a,"b,c",d gives three fields, and trimming then leaves b,c.
	/// </summary>
	static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
	static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
	static char[] TRIM_CHARS = { '\"' };
	
	public static List<Dictionary<string, object>> Read(TextAsset data) {
		var list = new List<Dictionary<string, object>>();
		string[] lines = Regex.Split(data.text, LINE_SPLIT_RE);

        // With no text or only a header line, the result is an empty list.
        if (lines.Length <= 1) {
            return list;
        }

        var header = Regex.Split(lines[0], SPLIT_RE);
		for ( var i=1; i < lines.Length; i++) {

			var values = Regex.Split(lines[i], SPLIT_RE);
			// Rows whose first field is empty, such as a trailing blank line, are skipped.
			if (values.Length == 0 || values[0] == "") continue;
			
			var entry = new Dictionary<string, object>();
			// Values beyond the header count are dropped, and missing trailing values leave their
			// keys absent.
			for ( var j=0; j < header.Length && j < values.Length; j++ ) {
				string value = values[j];
				value = value.TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\", "");
				object finalvalue = value;
				int n;
				float f;
				// Int is tried before float, so "3" becomes int 3 and "3.5" becomes float 3.5 by
				// invariant culture; anything else stays a string.
				if (int.TryParse(value, out n)) {
					finalvalue = n;
				} else if (float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) {
					finalvalue = f;
				}
				entry[header[j]] = finalvalue;
			}
			list.Add (entry);
		}


		return list;
	}

    public static void saveTx(string path, string content)
    {
        path = Application.persistentDataPath + "/" + path;
        string strContent = content;
        if (!File.Exists(path))
        {
            // A new file gets the header line and level 1 ahead of the content.
            strContent = "Level,Matrix,Circle,Bridge,Lines" + "\r\n" + "1," + content;
            File.AppendAllText(path, strContent);
        }
        else
        {
            int level = 1;
            string text = File.ReadAllText(path);
            if (text != null)
            {
                string[] lines = text.Split('\n');
                if (lines.Length > 0)
                {
                    // The next level is the first field of the last line plus one, so a last row
                    // starting with 4 makes the new row start with 5.
                    string[] fields = lines[lines.Length - 1].Split(',');
                    level = int.Parse(fields[0]);
                    level++;
                }
            }
            
            File.AppendAllText(path, "\r\n" + level + "," + strContent);
        }
    }
}
