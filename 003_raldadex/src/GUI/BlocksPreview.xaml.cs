/*
 * Lists the block definitions referenced from a drawing file's model space and lets the user pick
 * one, with a thumbnail preview of it. The constructor reads the file once to build a dictionary
 * from block name to ObjectId, shows the names, and keeps the dictionary so the submit handler can
 * map the chosen name back to an id. Each selection change reopens the same file to fetch the
 * preview, so the path given at construction must stay readable while the window is open. Callers
 * read the choice through the two getters after the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace raldadex.GUI
{
    /// <summary>
    /// Interakční logika pro BlocksPreview.xaml
    /// </summary>
    public partial class BlocksPreview : Window
    {

        #region "Variables"
        /// <summary>
        /// Holds a default, empty ObjectId until the user submits, so a cancelled dialog leaves
        /// callers with that value.
        /// </summary>
        private ObjectId _selectedObject = new ObjectId();
        private string _selectedObjectString = "";
        private string _filePath = "";
        /// <summary>
        /// Keyed by block definition name; filled once in the constructor and read only on submit.
        /// </summary>
        private Dictionary<string, ObjectId> _dict = new Dictionary<string, ObjectId>();
        #endregion
        public BlocksPreview(string filePath)
        {
            InitializeComponent();
            _filePath = filePath;
            Dictionary<string, ObjectId> blocks = GetBlockReferences(filePath);
            BlocksListBox.ItemsSource = blocks.Select(x => x.Key).ToList();
            _dict = blocks;
        }

        #region "Event methods"
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (BlocksListBox.SelectedItem == null)
                return;

            string block = BlocksListBox.SelectedItem.ToString();
            _selectedObjectString = block;
            // The name comes from the dictionary's own keys, so this lookup cannot miss.
            _selectedObject = _dict[block];
            // Setting DialogResult makes ShowDialog return true, which tells callers that the
            // getters now hold a selection.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Gets all block references from presented blocks.
        /// </summary>
        /// <param name="filePath">Path to the selected file.</param>
        /// <returns></returns>
        private Dictionary<string, ObjectId> GetBlockReferences(string filePath)
        {
            Dictionary<string, ObjectId> list = new Dictionary<string, ObjectId>();

            // An in-memory database, separate from any open document, is filled from the file and
            // disposed when the method returns.
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(filePath, System.IO.FileShare.Read, true, null);
                using (Transaction curTransaction = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)curTransaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockTableRecord = blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId objId in blockTableRecord)
                    {
                        // Checking the class name through the id means other entities in model
                        // space are never opened.
                        if (objId.ObjectClass.Name == "AcDbBlockReference")
                        {
                            BlockReference blockReference = (BlockReference)curTransaction.GetObject(objId, OpenMode.ForRead);

                            // A reference points at its definition, and the stored name and id
                            // belong to the definition rather than to the reference.
                            ObjectId blockTableRecordId = blockReference.BlockTableRecord;

                            BlockTableRecord block = (BlockTableRecord)curTransaction.GetObject(blockTableRecordId, OpenMode.ForRead);
                            // Dictionary.Add throws on a repeated name, so when several references
                            // share one definition, such as three inserts of the same block, only
                            // the first entry is kept and the others are dropped silently.
                            try
                            {
                                list.Add(block.Name, block.ObjectId);

                            }
                            catch (Exception)
                            {
                            }


                        }
                    }

                    curTransaction.Commit();
                }

            }
            return list;
        }

        /// <summary>
        /// Gets a selected object id.
        /// </summary>
        /// <returns></returns>
        public ObjectId GetSelectedObjectId()
        {
            return _selectedObject;
        }

        /// <summary>
        /// Gets the selected object from the list box.
        /// </summary>
        /// <returns></returns>
        public string GetSelectedObject()
        {
            return _selectedObjectString;
        }


        private void BlocksListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any failure is swallowed, including a lookup with a null selection, and the
            // previously shown image stays in place.
            try
            {

                // The file is read again on every selection because the database built in the
                // constructor has already been disposed.
                using (Database curDb = new Database(false, true))
                {
                    curDb.ReadDwgFile(_filePath, System.IO.FileShare.Read, true, null);
                    using (Transaction curTransaction = curDb.TransactionManager.StartTransaction())
                    {

                        BlockTable blockTable = (BlockTable)curTransaction.GetObject(curDb.BlockTableId, OpenMode.ForRead);
                        // The block table is indexed by the same name shown in the list to find
                        // the definition.
                        ObjectId objId = blockTable[BlocksListBox.SelectedItem.ToString()];
                        BlockTableRecord btr = (BlockTableRecord)curTransaction.GetObject(objId, OpenMode.ForRead);
                        PreviewImage.Source = ZwSoft.ZwCAD.Windows.Data.CMLContentSearchPreviews.GetBlockTRThumbnail(btr);
                        curTransaction.Commit();
                    }
                }


            }
            catch (Exception)
            {
            }
            
           
        }


        /// <summary>
        /// Converts system bitmap to bitmapimage.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public BitmapImage ConvertBitmap(System.Drawing.Bitmap bitmap)
        {
            var ms = new System.IO.MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // After Save the stream sits at its end, so it is rewound to let BitmapImage read the
            // BMP data from the start.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            image.StreamSource = ms;
            image.EndInit();
            return image;
        }
        #endregion
    }
}
