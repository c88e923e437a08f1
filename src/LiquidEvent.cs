/*
 * Plain serializable data: user settings, plus events built from raw strings and ordered by date.
 * Each event trims its text, shifts a parsed date back nine hours, converts it to local time and
 * parses its numeric id.
 */
using System;
using System.Windows.Forms;

namespace LiquidNotify
{
    [Serializable()]
    public class LiquidSettingsClass
    {
        public double numMinutesOne;
        public double numMinutesTwo;

        public bool doTrayNotify;
        public bool doMessageNotify;
        public bool doEventNotify;

        public string soundPath = "";

        public string lastEtag = "";

    }






    [Serializable()]
    public class LiquidEvent : IComparable
    {

        public string Name;
        public DateTime Date;
        public string Description;
        public string ShortTitle;
        public string EventType;
        public int EventID;

        public Boolean Notify = false;
        public Boolean Verified = false;

        /// <summary>
        /// Three flags, all false at construction; nothing shown here sets them.
        /// </summary>
        public Boolean[] Notified = new Boolean[3];

        public LiquidEvent(string name, string date, string description, string shorttitle, string type, string id)
        {

            Name = name;

            // If the date string fails to parse, TryParse leaves Date as DateTime.MinValue and no
            // error is raised; the shift below is then skipped, as it would fall out of range.
            bool parsed = DateTime.TryParse(date, out Date);
            if (parsed)
                Date = Date.AddHours(-9);
            // A string without an offset parses with Unspecified kind, which ToLocalTime treats as
            // UTC.
            Date = Date.ToLocalTime();

            // Trim throws if any text argument is null.
            Description = description.Trim();
            ShortTitle = shorttitle.Trim();
            EventType = type.Trim();

            // Unlike the date, a non-numeric id throws FormatException and aborts construction.
            EventID = int.Parse(id);

        }




        public void setDescription(String description) {
            Description = description.Trim();
        }

        public override string ToString()
        {
            return Date.ToShortTimeString() + ": " + ShortTitle;
        }




        #region IComparable Members

        /// <summary>
        /// Ordering uses Date alone, so events with equal dates compare as 0; null also throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {

            if (obj is LiquidEvent)
            {
                LiquidEvent o = (LiquidEvent)obj;
                return Date.CompareTo(o.Date);

            }
            else
            {

                throw new ArgumentException("Object is not a LiquidEvent");
            }
        }

        #endregion
    }

}
