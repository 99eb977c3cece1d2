/*
 * Holds one profile's settings as get/set properties, each a direct pass-through to a private
 * field with no checks or conversion, so a value read back is exactly what was last assigned. The
 * constructor sets up only the two exclusion grids, both seven rows by three columns.
 */
using System;

namespace MaschinenStopp
{
    public class MaschinenStoppProfile
    {
        /// <summary>
        /// The constructor leaves these strings null and the three ints below at 0 until a caller
        /// sets them.
        /// </summary>
        private string privserver;
        private string privaction;
        private string prividletimescope;
        private string privdelayscope;
        private string privactionscope;
        private string privdirecthibernationscope;
        private int prividletime;
        private int privdelay;
        private int privdirecthibernation;
        private string[,] privexclusion;
        private string[,] privexclusionscope;

        public string Server
        {
            get { return privserver; }
            set { privserver = value; }
        }

        public string Action
        {
            get { return privaction; }
            set { privaction = value; }
        }

        public Int32 IdleTime
        {
            get { return prividletime; }
            set { prividletime = value; }
        }

        public Int32 Delay
        {
            get { return privdelay; }
            set { privdelay = value; }
        }

        public Int32 DirectHibernation
        {
            get { return privdirecthibernation; }
            set { privdirecthibernation = value; }
        }

        public string IdleTimeScope
        {
            get { return prividletimescope; }
            set { prividletimescope = value; }
        }

        public string DelayScope
        {
            get { return privdelayscope; }
            set { privdelayscope = value; }
        }

        public string ActionScope
        {
            get { return privactionscope; }
            set { privactionscope = value; }
        }

        public string DirectHibernationScope
        {
            get { return privdirecthibernationscope; }
            set { privdirecthibernationscope = value; }
        }

        /// <summary>
        /// The getter returns the array itself, so writing a cell through it changes this profile;
        /// the setter accepts an array of any shape, or null.
        /// </summary>
        public string[,] RegularExclusions
        {
            get { return privexclusion; }
            set { privexclusion = value; }
        }

        public string[,] RegularExclusionsScope
        {
            get { return privexclusionscope; }
            set { privexclusionscope = value; }
        }

        public MaschinenStoppProfile()
        {
            // Every cell of this grid starts as an empty string, so reading any cell before it is
            // set yields a string rather than null.
            privexclusion = new string[7,3];
            privexclusion[0,0] = "";
            privexclusion[0,1] = "";
            privexclusion[0,2] = "";
            privexclusion[1,0] = "";
            privexclusion[1,1] = "";
            privexclusion[1,2] = "";
            privexclusion[2,0] = "";
            privexclusion[2,1] = "";
            privexclusion[2,2] = "";
            privexclusion[3,0] = "";
            privexclusion[3,1] = "";
            privexclusion[3,2] = "";
            privexclusion[4,0] = "";
            privexclusion[4,1] = "";
            privexclusion[4,2] = "";
            privexclusion[5,0] = "";
            privexclusion[5,1] = "";
            privexclusion[5,2] = "";
            privexclusion[6,0] = "";
            privexclusion[6,1] = "";
            privexclusion[6,2] = "";
            // No fill follows for the scope grid, so its 21 cells stay null until assigned.
            privexclusionscope = new string[7,3];
        }
    }
}
