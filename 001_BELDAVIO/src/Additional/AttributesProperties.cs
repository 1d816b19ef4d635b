/*
 * Reorders the SYSNAME, POWER, LOCATION and IP attributes of one block reference in the active
 * drawing into the vertical order given by the GalririoBlockConfiguration setting, and shows or
 * hides them by the GalririoBlockHidden setting. AttributesPropertiesPosition scans the attributes
 * inside a document lock and a single transaction, stores the block's X and each attribute's
 * alignment Y in static fields, then picks the SetNewComm call that matches the configured order.
 * SetNewComm reads those static fields, so it only gives correct results right after a scan in the
 * same call, while the attributes are still open for write.
 */
using System;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace BELDAVIO.Additional
{
   public static class AttributesProperties
   {
      /// <summary>
      /// Does nothing when no document is active. The attributes only swap among the four Y
      /// positions they already hold, and all move to the block's insertion X. A block that carries
      /// a RACK attribute, or lacks any of the four tags, is left unchanged, though the transaction
      /// still commits.
      /// </summary>
      public static void AttributesPropertiesPosition(ObjectId id)
      {
         Document acDoc = Application.DocumentManager.MdiActiveDocument;
         if (acDoc == null) return;
         Database acCurDb = acDoc.Database;
         Editor acDocEd = acDoc.Editor;

         using (acDoc.LockDocument())
         {
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
               var blockReference = acTrans.GetObject(id, OpenMode.ForWrite) as BlockReference;

               // Every rearranged attribute gets this X in its alignment point, so the column
               // lines up with the block's insertion point.
               _Xtemp = blockReference.Position.X;

               AttributeCollection attCol = blockReference.AttributeCollection;
               // The flags and attRef_SYS are reset on each call because the fields are static.
               // Without the reset, a true flag or a reference left from the previous block would
               // pass the check below.
               rvs1_temp = false;
               rvs2_temp = false;
               rvs3_temp = false;
               rvs4_temp = false;
               attRef_SYS = null;


               // Tags are compared exactly and case-sensitively. Each attribute is opened for
               // write so that SetNewComm can change it later in this transaction. If a tag occurs
               // twice, the later attribute overwrites the earlier one's slot and reference.
               foreach (ObjectId attID in attCol)
               {
                  DBObject obj = acTrans.GetObject(attID, OpenMode.ForWrite);
                  var attRef = obj as AttributeReference;
                  if (attRef.Tag.Equals(_pow))
                  {
                     rvs1_temp = true;
                     _Ytemp[1] = attRef.AlignmentPoint.Y;
                     attRef_POW = attRef;
                  }

                  if (attRef.Tag.Equals(_loc))
                  {
                     rvs2_temp = true;
                     _Ytemp[2] = attRef.AlignmentPoint.Y;
                     attRef_LOC = attRef;
                  }

                  if (attRef.Tag.Equals("IP"))
                  {
                     rvs3_temp = true;
                     _Ytemp[3] = attRef.AlignmentPoint.Y;
                     attRef_IP = attRef;
                  }

                  if (attRef.Tag.Equals(_sys))
                  {
                     _Ytemp[0] = attRef.AlignmentPoint.Y;
                     attRef_SYS = attRef;
                  }

                  if (attRef.Tag.Equals("RACK"))
                  {
                     rvs4_temp = true;
                  }
               }

               // Fields are moved only when SYSNAME, POWER, LOCATION and IP are all present and
               // RACK is absent.
               if (rvs1_temp && rvs2_temp && rvs3_temp && !rvs4_temp && attRef_SYS != null)
               {
                  // After the sort, _Ytemp runs from the lowest Y to the highest and no longer
                  // records which tag owned which Y. All four entries were filled in this call,
                  // because the check above requires every tag. Example: SYSNAME at 10, POWER at
                  // 6, LOCATION at 2 and IP at -2 give {-2, 2, 6, 10}.
                  Array.Sort(_Ytemp);
                  // The setting's first three entries name the attributes from top to bottom, and
                  // the fourth attribute is the one left unnamed. Each of the 24 orders of three
                  // distinct names has its own branch, so at most one branch matches, and a
                  // repeated or unknown name moves nothing. With "ip", "loc", "sys" and the Ys
                  // above, IP goes to 10, LOCATION to 6, SYSNAME to 2 and POWER to -2.
                  var von = Properties.Settings.Default.GalririoBlockConfiguration;

                  if (von[0] == "sys" && von[1] == "pow" && von[2] == "loc")
                  {
                     SetNewComm(attRef_SYS, attRef_POW, attRef_LOC, attRef_IP);
                  }

                  if (von[0] == "sys" && von[1] == "pow" && von[2] == "ip")
                  {
                     SetNewComm(attRef_SYS, attRef_POW, attRef_IP, attRef_LOC);
                  }

                  if (von[0] == "sys" && von[1] == "loc" && von[2] == "pow")
                  {
                     SetNewComm(attRef_SYS, attRef_LOC, attRef_POW, attRef_IP);
                  }

                  if (von[0] == "sys" && von[1] == "loc" && von[2] == "ip")
                  {
                     SetNewComm(attRef_SYS, attRef_LOC, attRef_IP, attRef_POW);
                  }

                  if (von[0] == "sys" && von[1] == "ip" && von[2] == "pow")
                  {
                     SetNewComm(attRef_SYS, attRef_IP, attRef_POW, attRef_LOC);
                  }

                  if (von[0] == "sys" && von[1] == "ip" && von[2] == "loc")
                  {
                     SetNewComm(attRef_SYS, attRef_IP, attRef_LOC, attRef_POW);
                  }

                  if (von[0] == "pow" && von[1] == "sys" && von[2] == "loc")
                  {
                     SetNewComm(attRef_POW, attRef_SYS, attRef_LOC, attRef_IP);
                  }

                  if (von[0] == "pow" && von[1] == "sys" && von[2] == "ip")
                  {
                     SetNewComm(attRef_POW, attRef_SYS, attRef_IP, attRef_LOC);
                  }

                  if (von[0] == "pow" && von[1] == "loc" && von[2] == "sys")
                  {
                     SetNewComm(attRef_POW, attRef_LOC, attRef_SYS, attRef_IP);
                  }

                  if (von[0] == "pow" && von[1] == "loc" && von[2] == "ip")
                  {
                     SetNewComm(attRef_POW, attRef_LOC, attRef_IP, attRef_SYS);
                  }

                  if (von[0] == "pow" && von[1] == "ip" && von[2] == "sys")
                  {
                     SetNewComm(attRef_POW, attRef_IP, attRef_SYS, attRef_LOC);
                  }

                  if (von[0] == "pow" && von[1] == "ip" && von[2] == "loc")
                  {
                     SetNewComm(attRef_POW, attRef_IP, attRef_LOC, attRef_SYS);
                  }

                  if (von[0] == "loc" && von[1] == "sys" && von[2] == "pow")
                  {
                     SetNewComm(attRef_LOC, attRef_SYS, attRef_POW, attRef_IP);
                  }

                  if (von[0] == "loc" && von[1] == "sys" && von[2] == "ip")
                  {
                     SetNewComm(attRef_LOC, attRef_SYS, attRef_IP, attRef_POW);
                  }

                  if (von[0] == "loc" && von[1] == "pow" && von[2] == "sys")
                  {
                     SetNewComm(attRef_LOC, attRef_POW, attRef_SYS, attRef_IP);
                  }

                  if (von[0] == "loc" && von[1] == "pow" && von[2] == "ip")
                  {
                     SetNewComm(attRef_LOC, attRef_POW, attRef_IP, attRef_SYS);
                  }

                  if (von[0] == "loc" && von[1] == "ip" && von[2] == "sys")
                  {
                     SetNewComm(attRef_LOC, attRef_IP, attRef_SYS, attRef_POW);
                  }

                  if (von[0] == "loc" && von[1] == "ip" && von[2] == "pow")
                  {
                     SetNewComm(attRef_LOC, attRef_IP, attRef_POW, attRef_SYS);
                  }

                  if (von[0] == "ip" && von[1] == "sys" && von[2] == "pow")
                  {
                     SetNewComm(attRef_IP, attRef_SYS, attRef_POW, attRef_LOC);
                  }

                  if (von[0] == "ip" && von[1] == "sys" && von[2] == "loc")
                  {
                     SetNewComm(attRef_IP, attRef_SYS, attRef_LOC, attRef_POW);
                  }

                  if (von[0] == "ip" && von[1] == "pow" && von[2] == "loc")
                  {
                     SetNewComm(attRef_IP, attRef_POW, attRef_LOC, attRef_SYS);
                  }

                  if (von[0] == "ip" && von[1] == "pow" && von[2] == "sys")
                  {
                     SetNewComm(attRef_IP, attRef_POW, attRef_SYS, attRef_LOC);
                  }

                  if (von[0] == "ip" && von[1] == "loc" && von[2] == "sys")
                  {
                     SetNewComm(attRef_IP, attRef_LOC, attRef_SYS, attRef_POW);
                  }

                  if (von[0] == "ip" && von[1] == "loc" && von[2] == "pow")
                  {
                     SetNewComm(attRef_IP, attRef_LOC, attRef_POW, attRef_SYS);
                  }
               }

               acTrans.Commit();
            }
         }
      }

      /// <summary>
      /// Found-flags for POWER, LOCATION, IP and RACK, in that order. They are static, so they
      /// persist between calls.
      /// </summary>
      private static bool rvs1_temp, rvs2_temp, rvs3_temp, rvs4_temp;

      /// <summary>
      /// References to the attributes found by the latest scan. They belong to that call's
      /// transaction and are only used inside it.
      /// </summary>
      private static AttributeReference attRef_SYS, attRef_POW, attRef_LOC, attRef_IP;


      /// <summary>
      /// Places the four attributes top to bottom at the sorted Ys. The first argument takes the
      /// highest slot and height 2.5, and the others take height 2. Visibility follows the slot,
      /// not the tag: hidden[i] equal to "0" hides the attribute placed in slot i, and any other
      /// value shows it.
      /// </summary>
      private static void SetNewComm(AttributeReference commREF0, AttributeReference commREF1,
         AttributeReference commREF2, AttributeReference commREF3)
      {
         commREF0.AlignmentPoint = new Point3d(_Xtemp, (_Ytemp[3]), 0);
         commREF0.Height = 2.5;
         commREF1.AlignmentPoint = new Point3d(_Xtemp, (_Ytemp[2]), 0);
         commREF1.Height = 2;
         commREF2.AlignmentPoint = new Point3d(_Xtemp, (_Ytemp[1]), 0);
         commREF2.Height = 2;
         commREF3.AlignmentPoint = new Point3d(_Xtemp, (_Ytemp[0]), 0);
         commREF3.Height = 2;

         var hidden = Properties.Settings.Default.GalririoBlockHidden;
         if (hidden[0] == "0")
         {
            commREF0.Invisible = true;
         }
         else commREF0.Invisible = false;

         if (hidden[1] == "0")
         {
            commREF1.Invisible = true;
         }
         else commREF1.Invisible = false;

         if (hidden[2] == "0")
         {
            commREF2.Invisible = true;
         }
         else commREF2.Invisible = false;

         if (hidden[3] == "0")
         {
            commREF3.Invisible = true;
         }
         else commREF3.Invisible = false;
      }

      private static string _sys = "SYSNAME";
      private static string _pow = "POWER";
      private static string _loc = "LOCATION";
      private static string _ip = "IP-address";
      private static double _opacity = 0.4;
      private static double _Xtemp;
      /// <summary>
      /// During the scan the slots are indexed by tag (0 SYSNAME, 1 POWER, 2 LOCATION, 3 IP). Once
      /// sorted, they are indexed by height from lowest to highest.
      /// </summary>
      private static double[] _Ytemp = new double[4];
   }
}
