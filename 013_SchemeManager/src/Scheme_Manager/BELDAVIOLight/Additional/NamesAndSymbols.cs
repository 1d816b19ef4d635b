/*
 * Builds block names that the drawing's block table does not yet hold, by filtering characters and
 * bumping a numeric suffix.
 */
using System;
using System.Linq;
using System.Text;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace Scheme_Manager.BELDAVIOLight.Additional
{
    public static class NamesAndSymbols
    {
        /// <summary>
        /// Keeps only ASCII digits, letters, '.' and '_'; for example, Ab-c 1_2 becomes Abc1_2.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            var sb = new StringBuilder();
            foreach (char c in str)
            {
                if (c >= '0' && c <= '9' || c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Looks up the filtered name but returns the unfiltered one. While the filtered name
        /// exists, the part after the last '_' is parsed, increased by one and joined to the part
        /// before the first '_'. With A_1 and A_2 taken, A_1 yields A_3. That last part must parse
        /// as an integer, or Convert throws.
        /// </summary>
        public static string GetBlockNameForInserting(BlockTable bt, string blockName)
        {
            string newBlockName;

            do
            {
                string temp = RemoveSpecialCharacters(blockName);

                if (bt.Has(temp) == true)
                {
                    string[] arr = blockName.Split('_');
                    int block_num = Convert.ToInt32(arr[arr.Count() - 1]);
                    block_num = block_num + 1;
                    blockName = arr[0] + "_" + block_num.ToString();
                    newBlockName = blockName;
                }
                else
                    newBlockName = blockName;
            }
            while (bt.Has(RemoveSpecialCharacters(blockName)) == true);

            return newBlockName;
        }
    }
}
