/*
 * Static slots that let callers pass a string, a number and a sysname to one another: each setter
 * overwrites its slot, each getter returns it, and purge resets the strings to "No" and the number
 * to 0.
 */
using System;

namespace BELDAVIO
{
    static class ChangeVariable
    {
        /// <summary>
        /// The strings are null and the number is 0 until a set or purge is called.
        /// </summary>
        static String Value_String;
        static double Value_Double;
        static String Value_Sysname;

        public static String getValueString()
        {
            return Value_String;
        }

        public static void setValueString(String from_outer_class_string)
        {
            Value_String = from_outer_class_string;
        }

        public static void purgeValueString()
        {
            Value_String = "No";
        }

        public static double getValueDouble()
        {
            return Value_Double;
        }

        public static void setValueDouble(double from_outer_class_double)
        {
            Value_Double = from_outer_class_double;
        }

        public static void purgeValueDouble()
        {
            Value_Double = 0;
        }

        public static String getValueSysname()
        {
            return Value_Sysname;
        }

        public static void setValueSysname(String from_outer_class_sysname)
        {
            Value_Sysname = from_outer_class_sysname;
        }

        public static void purgeValueSysname()
        {
            Value_Sysname = "No";
        }
    }
}
