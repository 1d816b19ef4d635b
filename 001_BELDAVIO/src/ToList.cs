using System;
using System.Collections.Generic;

namespace BELDAVIO
{
    /// <summary>
    /// Static holder of the hard options chosen in HardOptions_wpf, read by the block code as
    /// HARD OPTION n attributes, like ChangeVariable; purged once they are written.
    /// </summary>
    static class ToList
    {
        static List<String> List = new List<String>();

        public static List<String> getList()
        {
            return List;
        }

        public static void purgeList()
        {
            List.Clear();
        }
    }
}
