/*
 * Keeps one option belonging to a parent device, found by that parent's sysname and model; every
 * value, the counter included, is kept as an unchecked string.
 */
namespace BrivoTo
{
    public class Option
    {
        public string ParentSysName
        {
            get;
            set;
        }

        public string ParentModel
        {
            get;
            set;
        }

        public string OptionName
        {
            get;
            set;
        }

        public string OptionCounter
        {
            get;
            set;
        }

        public string Manufacturer
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }
}
