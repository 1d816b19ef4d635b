// CAD host stand-in: one source set, built as ZwCAD (ZwSoft.ZwCAD.*) and, with AUTOCAD defined,
// as AutoCAD (Autodesk.AutoCAD.*). Every file switches its namespace; these lines let the files
// see each other in both flavours.
global using System;
global using System.Collections;
global using System.Collections.Generic;
global using System.Linq;
#if AUTOCAD
global using Autodesk.AutoCAD.ApplicationServices;
global using Autodesk.AutoCAD.DatabaseServices;
global using Autodesk.AutoCAD.EditorInput;
global using Autodesk.AutoCAD.Geometry;
global using Autodesk.AutoCAD.GraphicsInterface;
global using Autodesk.AutoCAD.Runtime;
global using Exception = System.Exception;
#else
global using ZwSoft.ZwCAD.ApplicationServices;
global using ZwSoft.ZwCAD.DatabaseServices;
global using ZwSoft.ZwCAD.EditorInput;
global using ZwSoft.ZwCAD.Geometry;
global using ZwSoft.ZwCAD.GraphicsInterface;
global using ZwSoft.ZwCAD.Runtime;
global using Exception = System.Exception;
#endif
