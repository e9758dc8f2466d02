/*
 * Parses SRT-style text into timed lines and returns the line due at a playback time. Blocks are
 * split by blank lines, and each block is a counter line, a timing line and the text lines.
 * get_active_subtitle moves the active_line cursor forward at most one line per call, so it
 * expects steadily rising times. After a seek, sync_time moves the cursor to the first line that
 * has not yet ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ElsatorSubtitle
{
    public ElsatorSubtitleLine active_line = null;

    List<ElsatorSubtitleLine> lines = new List<ElsatorSubtitleLine>();
    List<int> separators= new List<int>();

    public ElsatorSubtitle(string contents)
    {
        init(contents);
    }

    void init(string contents)
    {
        // Removing every carriage return lets CRLF text split on '\n' alone, so blank lines become
        // exact empty strings.
        contents = contents.Replace("\r",string.Empty);
        List<string> splits = new List<string>(contents.Split('\n'));
    
        separators.Add(0);
        for(int i = 0; i < splits.Count; i++ )
        {
            if (splits[i] == string.Empty)
            {
                separators.Add(i+1);
            }
        }
        // The end of the text closes the last block as a blank line would.
        separators.Add(splits.Count + 1);

        UnityEngine.Debug.Log(separators.Count);
        for (int i = 0; i < separators.Count -1; i++)
        {
            int first = separators[i];
            int second = separators[i+1];
           
            // first is the counter line, first+1 the timing and second-1 the blank, so text runs
            // from first+2 to second-2. For example "1", timing, "Hello", "" gives separators 0
            // and 4, and 4-0-3 = 1 text line. A trailing newline or two blank lines in a row give
            // a negative count.
            int text_line_count = second - first - 3;
            // Blocks with no text lines are skipped.
            if(text_line_count>0)
            {
                string block_text = string.Empty;

                for(int j = 0 ; j<text_line_count; j++)
                {
                    block_text += splits[first + 2 + j]; 
                    block_text += "\n";
                }

                lines.Add(new ElsatorSubtitleLine(splits[first + 1], block_text));
            }
        }
        this.active_line = lines[0];
    }

    /// <summary>
    /// Returns the active line's text only while start_time &lt;= time_ms &lt; end_time, and empty
    /// otherwise, including before the line starts. Once time_ms reaches end_time, the cursor moves
    /// to the next line but this call still returns empty. Past the last line the cursor turns null
    /// and every call returns empty until sync_time.
    /// </summary>
    public string get_active_subtitle(int time_ms)
    {
        if (active_line != null && active_line.start_time <= time_ms)
        {
            if (time_ms < active_line.end_time)
            {
                return active_line.contents;
            }
            else
            {
                int active_index = lines.IndexOf(active_line) +1;
                if (lines.Count > active_index)
                {
                        active_line = lines[active_index];
                }
                else
                {
                    active_line = null;
                }
            }

        }
        return string.Empty;
    }    

    public void sync_time(int time_ms)
    {
        // Relies on the lines being in time order. A time past the last end_time sets active_line
        // to null.
        this.active_line = lines.FirstOrDefault(l => l.end_time>time_ms);
    }
}


public class  ElsatorSubtitleLine
{
    public int start_time = 0;
    public int end_time = 0;
    public string contents = string.Empty;

    public ElsatorSubtitleLine(string time_string, string contents)
    {
        this.contents = contents;

        this.parse_time_span_string(time_string);
    }

    private void parse_time_span_string(string time_string)
    {
        //00:00:00,000 --> 00:00:06,700 
        time_string = time_string.Replace(" --> ", "|");

        string[] time_splits = time_string.Split('|');

        this.start_time = this.parse_time_string(time_splits[0]);    
        this.end_time = this.parse_time_string(time_splits[1]);    
    }

    /// <summary>
    /// Accepts "HH:MM:SS,mmm" or "HH:MM:SS.mmm" and returns milliseconds; "00:00:06,700" gives
    /// (0*3600 + 0*60 + 6)*1000 + 700 = 6700. Text without a comma or dot, or without three
    /// colon-separated parts, returns -1.
    /// </summary>
    private int parse_time_string(string time_string)
    {
        string[] ms_split = null;

        if (time_string.Contains(","))
        {
            ms_split = time_string.Split(',');
        }
        else if (time_string.Contains("."))
        {
            ms_split = time_string.Split('.');
        }
        else
        {
            return -1;
        }

        string[] sec_split = ms_split[0].Split(':');

        if (sec_split.Count() == 3)
        {
            return ((int.Parse(sec_split[0]) * 60 * 60) + (int.Parse(sec_split[1]) * 60) + int.Parse(sec_split[2])) * 1000 + int.Parse(ms_split[1]);
        }

        return -1;
    }
}
