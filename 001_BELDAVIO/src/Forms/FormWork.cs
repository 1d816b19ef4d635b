/*
 * Static helper that takes a BELDAVIO form, creates a local string list, and returns nothing.
 */
using BELDAVIO.Forms;
using System.Collections.Generic;

namespace BELDAVIO.Forms
{
    public static class FormWork
    {
        public static void GetSelectedFilters(BELDAVIO frm) 
        {
            List<string> strings = new List<string>();
        }
    }
}
