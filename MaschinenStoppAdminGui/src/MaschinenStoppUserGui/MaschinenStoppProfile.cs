/*
 * Holds one profile: a name, a server, an action, three integer settings with a scope string for
 * each, plus two 7-by-3 string tables of exclusions and their scopes. Every property reads and
 * writes its private field directly, without checks or copying, so arrays passed in or out are
 * shared with the caller. The constructor sets up only the two tables; all other strings start as
 * null and the integers as 0.
 */
using System;

namespace MaschinenStoppUserGui
{
    public class MaschinenStoppProfile
    {
        /// <summary>
        /// These string fields stay null until a setter runs; nothing here turns them into empty
        /// strings.
        /// </summary>
        private string privname;
        private string privserver;
        private string privaction;
        private string prividletimescope;
        private string privdelayscope;
        private string privactionscope;
        private string privdirecthibernationscope;
        /// <summary>
        /// The integers default to 0, and the setters enforce no range.
        /// </summary>
        private int prividletime;
        private int privdelay;
        private int privdirecthibernation;
        /// <summary>
        /// Both tables are 7 rows by 3 columns after construction, but the setters accept arrays of
        /// any size. Readers should use GetLength rather than assume 7 and 3.
        /// </summary>
        private string[,] privexclusion;
        private string[,] privexclusionscope;

        // ---------------------------------------------------------
        public string Name
        // ---------------------------------------------------------
        {
            get { return privname; }
            set { privname = value; }
        }


        // ---------------------------------------------------------
        public string Server
        // ---------------------------------------------------------
        {
           get { return privserver; }
           set { privserver = value; }
        }

        // ---------------------------------------------------------
        public string Action
        // ---------------------------------------------------------
        {
            get { return privaction; }
            set { privaction = value; }
        }

        // ---------------------------------------------------------
        public int IdleTime
        // ---------------------------------------------------------
        {
            get { return prividletime; }
            set { prividletime = value; }
        }


        // ---------------------------------------------------------
        public int Delay
        // ---------------------------------------------------------
        {
            get { return privdelay; }
            set { privdelay = value; }
        }

        // ---------------------------------------------------------
        public int DirectHibernation
        // ---------------------------------------------------------
        {
            get { return privdirecthibernation; }
            set { privdirecthibernation = value; }
        }

        // ---------------------------------------------------------
        public string IdleTimeScope
        // ---------------------------------------------------------
        {
            get { return prividletimescope; }
            set { prividletimescope = value; }
        }

        // ---------------------------------------------------------
        public string DelayScope
        // ---------------------------------------------------------
        {
            get { return privdelayscope; }
            set { privdelayscope = value; }
        }

        // ---------------------------------------------------------
        public string ActionScope
        // ---------------------------------------------------------
        {
            get { return privactionscope; }
            set { privactionscope = value; }
        }

        // ---------------------------------------------------------
        public string DirectHibernationScope
        // ---------------------------------------------------------
        {
            get { return privdirecthibernationscope; }
            set { privdirecthibernationscope = value; }
        }

        // ---------------------------------------------------------
        public string[,] RegularExclusions
        // ---------------------------------------------------------
        {
            // Returns the array itself, so writing profile.RegularExclusions[0, 1] changes this
            // profile's data directly.
            get { return privexclusion; }
            set { privexclusion = value; }
        }

        // ---------------------------------------------------------
        public string[,] RegularExclusionsScope
        // ---------------------------------------------------------
        {
            get { return privexclusionscope; }
            set { privexclusionscope = value; }
        }

        // ---------------------------------------------------------
        public MaschinenStoppProfile()
        // ---------------------------------------------------------
        {
            // Builds a table of 21 empty strings, 7 rows of 3.
            string[,] arr = { { "", "", "" }, 
                              { "", "", "" }, 
                              { "", "", "" }, 
                              { "", "", "" },
                              { "", "", "" },
                              { "", "", "" },
                              { "", "", "" }};
            // privexclusion now refers to arr itself, so any later write to arr lands in the
            // profile's table.
            privexclusion = arr;
            arr[0, 0] = "";
            arr[0, 1] = "";
            arr[0, 2] = "";
            arr[1, 0] = "";
            arr[1, 1] = "";
            arr[1, 2] = "";
            arr[2, 0] = "";
            arr[2, 1] = "";
            arr[2, 2] = "";
            arr[3, 0] = "";
            arr[3, 1] = "";
            arr[3, 2] = "";
            arr[4, 0] = "";
            arr[4, 1] = "";
            arr[4, 2] = "";
            arr[5, 0] = "";
            arr[5, 1] = "";
            arr[5, 2] = "";
            arr[6, 0] = "";
            arr[6, 1] = "";
            arr[6, 2] = "";
            // Unlike RegularExclusions, the 21 cells of the scope table are null, not empty. Code
            // reading RegularExclusionsScope[i, j] gets null until something sets that cell.
            privexclusionscope = new string[7, 3];
        }
    }
}
