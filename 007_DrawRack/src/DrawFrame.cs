/*
 * Builds a rack frame from a device block the user picks in the active ZwCAD drawing. The
 * constructor prompts for an entity, reads its SYSNAME, MODEL, IP, LOCATION, POWER and option
 * attributes into fields, then calls FindExistedNames to refuse a sysname that some model-space
 * block already carries as FRAMENAME. The MODEL text is split into a brand and a model, which key
 * a SQLite lookup of width, height and depth, and of power when the block had none. Those values,
 * divided by 10, go with the slot layout arguments to a new BlockItself3.
 */
using DrawRack;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Xml;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace DrawRack
{
    class DrawFrame
    {
        /// <summary>
        /// Device dimensions parsed from the SQLite lookup; they are divided by 10 when passed on.
        /// </summary>
        double _width;
        double _height;
        double _depth;
        string _ip;
        string _power;
        string _location;
        double _rx;
        double _ry;
        double _rz;
        string _fullModel;
        string _selectedSYSNAME;
        string _selectedMODEL;
        /// <summary>
        /// Texts of attributes whose tag contains HARD OPTION, in attribute order.
        /// </summary>
        List<string> _hard_options = new List<string>();
        /// <summary>
        /// Texts of attributes whose tag contains OPTION but not HARD.
        /// </summary>
        List<string> _options = new List<string>();

        public DrawFrame(int slots, int rows, string slot_arragment)
        {
            // Without an active document the constructor returns at once, leaving every field at
            // its default and drawing nothing.
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            // The first step - user chooses GALRIRIO device.
            PromptEntityOptions peo = new PromptEntityOptions("\nSelect GALRIRIO's device for frame creating");
            PromptEntityResult per = ed.GetEntity(peo);
            // Any status other than OK, such as a cancelled pick, ends construction with nothing
            // drawn.
            if (per.Status != PromptStatus.OK)
                return;
            ObjectId objId = per.ObjectId;

            // Getting txt information from choosen GALRIRIO device.
            
            using (doc.LockDocument())
            {
                // Every early return below leaves this using block, which disposes the transaction
                // without Commit and releases the document lock.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                    // RNs1 and RNs2 record whether the SYSNAME and MODEL tags were seen; both are
                    // needed before the database lookup.
                    bool RNs1 = false;
                    bool RNs2 = false;
                    if (ent is BlockReference)
                    {
                        BlockReference bref = (BlockReference)tr.GetObject(ent.ObjectId, OpenMode.ForRead);
                        AttributeCollection attCol = bref.AttributeCollection;
                        foreach (ObjectId attId in attCol)
                        {
                            DBObject obj = tr.GetObject(attId, OpenMode.ForRead);
                            AttributeReference attRef = obj as AttributeReference;
                            // Tag comparisons are exact and case-sensitive; if a tag repeats, the
                            // last value wins for the single-value fields.
                            if (attRef.Tag.Equals("SYSNAME"))
                            {
                                RNs1 = true;
                                _selectedSYSNAME = attRef.TextString;
                            }
                            if (attRef.Tag.Equals("MODEL"))
                            {
                                RNs2 = true;
                                _selectedMODEL = attRef.TextString;
                            }
                            if (attRef.Tag.Equals("IP"))
                            {
                                _ip = attRef.TextString;
                            }
                            if (attRef.Tag.Equals("LOCATION"))
                            {
                                _location = attRef.TextString;
                            }
                            if (attRef.Tag.Equals("POWER"))
                            {
                                _power = attRef.TextString;
                            }
                            // A tag such as HARD OPTION 2 goes to _hard_options only, because the
                            // next test excludes tags containing HARD; a tag such as OPTION 2 goes
                            // to _options.
                            if (attRef.Tag.Contains("HARD OPTION"))
                            {
                                _hard_options.Add(attRef.TextString);
                            }
                            if (attRef.Tag.Contains("OPTION") && !attRef.Tag.Contains("HARD"))
                            {
                                _options.Add(attRef.TextString);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("\nYou did not select GALRIRIO device.");
                        return;
                    }
                    bool RNs = false;
                    // The duplicate check runs before the model check, so a taken name is reported
                    // even when MODEL is missing; a null sysname matches no FRAMENAME.
                    FindExistedNames(_selectedSYSNAME, out RNs);
                    if (RNs != false)
                    {
                        MessageBox.Show("Frame " + _selectedSYSNAME + " already exists. Please, choose another Sysname", "Attention!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    if (RNs1 & RNs2)
                    {
                        _fullModel = _selectedMODEL;
                        // Splits on single spaces: the first word is the brand, and the remaining
                        // words, rejoined with spaces, are the model. For example, ABC Rack 42
                        // gives brand ABC and model Rack 42, while a one-word MODEL leaves the
                        // model empty because the loop never runs.
                        string[] wordsModel = _fullModel.Split(' ');
                        string _brand_name = wordsModel[0];
                        string _model = "";
                        int modelCount = 1;
                        while (modelCount < wordsModel.Count())
                        {
                            _model += wordsModel[modelCount];
                            if (modelCount == (wordsModel.Count() - 1))
                            {
                                break;
                            }
                            else
                            {
                                _model += " ";
                                modelCount += 1;
                            }
                            
                        }
                        /*
                         Getting information about devices of choosen type.
                         */
                        try
                        {
                            // Both names are upper-cased to match upper() in the query, and single
                            // quotes are doubled for the SQL literal. The row comes back as one
                            // string of the form Width?Height?Depth.
                            string a = DatabaseMethods.getInfoSQLite(_brand_name, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  '" + _brand_name.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + _model.ToUpper().Replace("'", "''") + "'");
                            wordsModel = a.Split('?');
                            // For 482.6?44.45?600 the split gives three non-empty parts; fewer
                            // parts, or an empty one, throws FormatException so the catch below
                            // reports the device as missing.
                            if (wordsModel.Length < 3 || wordsModel.Contains(""))
                            {
                                throw new FormatException();
                            }
                            
                            // Power is fetched only when the block had no POWER attribute at all;
                            // an attribute with empty text is kept as it is. The looked-up value
                            // gets a W suffix.
                            if (_power == null)
                            {
                                var b = DatabaseMethods.getInfoSQLite(_brand_name, "SELECT Power from Full_Table WHERE upper(Manufacturer) =  '" + _brand_name.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + _model.ToUpper().Replace("'", "''") + "'");
                                _power = b.ToString() + " W";
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            string a = ex.Message;
                            // Any exception from either lookup or from the format check ends
                            // construction here with this one message.
                            MessageBox.Show("\nThe device doesn't exist in your database");
                            return;
                        }
 
                        // XmlConvert parses with an invariant format, so the stored values need a
                        // dot as the decimal separator whatever the machine culture.
                        _width = XmlConvert.ToDouble(wordsModel[0]);
                        _height = XmlConvert.ToDouble(wordsModel[1]);
                        _depth = XmlConvert.ToDouble(wordsModel[2]);
                    }
                    else
                    {
                        MessageBox.Show("\nYou did not select GALRIRIO device.");
                        return;
                    }
                    tr.Commit();
                }
            }

            // Dimensions are divided by 10 before being handed on; for example, a stored width of
            // 482.6 becomes 48.26.
            BlockItself3 _block = new BlockItself3(_width / 10, _height / 10, _depth / 10, _selectedMODEL, _selectedSYSNAME, _ip, _power, _options, _hard_options, slots, rows, slot_arragment, _location);
            // Refreshes the editor display once BlockItself3 has been constructed.
            ed.UpdateScreen();
            
        }

        //Searching for frames with the same names
        public void FindExistedNames(string _Sysname, out bool RNs1)
        {
            // The out flag is cleared first, so it reads false when no document is open or nothing
            // matches.
            RNs1 = false;
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            ZwSoft.ZwCAD.DatabaseServices.Database db = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor ed = doc.Editor;

            using (doc.LockDocument())
            {
                Transaction objLyrTr = db.TransactionManager.StartTransaction();
                using (objLyrTr)
                {
                    BlockTable objLyrBt = objLyrTr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = objLyrTr.GetObject(objLyrBt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    // Walks every model-space entity and checks only block references; blocks in
                    // paper space or nested inside other block definitions are not visited.
                    foreach (ObjectId objId in btr)
                    {
                        Entity ent = null;
                        ent = objLyrTr.GetObject(objId, OpenMode.ForRead) as Entity;

                        if (ent is BlockReference)
                        {
                            BlockReference bref = (BlockReference)objLyrTr.GetObject(objId, OpenMode.ForRead);
                            AttributeCollection attCol = bref.AttributeCollection;
                            foreach (ObjectId attId in attCol)
                            {
                                DBObject obj = objLyrTr.GetObject(attId, OpenMode.ForRead);
                                AttributeReference attRef = obj as AttributeReference;
                                // A match needs the tag to be exactly FRAMENAME and the text to
                                // equal the sysname, both case-sensitive. The inner break stops
                                // scanning attributes, and the check below stops the entity loop
                                // at the first hit.
                                if (attRef.Tag.Equals("FRAMENAME") && attRef.TextString.Equals(_Sysname))
                                {
                                    RNs1 = true;
                                    break;
                                }
                            }
                            if (RNs1)
                            {
                                break;
                            }
                        }
                    }
                    // The pass only reads, so Commit changes nothing in the drawing and simply
                    // ends the transaction normally.
                    objLyrTr.Commit();
                }
            }
        }
    }
}
