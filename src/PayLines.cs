using System.Collections.Generic;
using System.Xml.Linq;

namespace TELRELOR
{
    /// <summary>
    /// The machines' pay lines: each line gives, reel by reel, the row (0 top to 2 bottom) it
    /// passes through, e.g. "1,1,1,1,1" for the middle row.
    /// </summary>
    public class PayLines : IXmlInfo
    {
        public List<int[]> Lines = new List<int[]>();

        public PayLines(XElement xel)
        {
            Load(xel);
        }

        public void Load(XElement xel)
        {
            if (xel == null)
            {
                return;
            }

            foreach (var xline in xel.Elements("line"))
            {
                string[] rows = xline.Value.Split(',');
                int[] line = new int[rows.Length];
                for (int i = 0; i < rows.Length; i++)
                {
                    line[i] = int.Parse(rows[i].Trim());
                }
                Lines.Add(line);
            }
        }
    }
}
