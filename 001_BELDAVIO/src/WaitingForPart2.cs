using System;
using System.Collections.Generic;
using DrawRack;

// The classes the Imports tab's schematic import (VisioExcelBTN_Click) calls, in the form it calls
// them. They wait for the second part of the 001 issue, which writes them: until then the import
// stops at its first call, and the rest of the window works.
namespace BELDAVIO.Visio
{
    public static class Visio
    {
        public static List<GalririoItemCoordinates> GetVisioData(string file)
        {
            throw new NotImplementedException("the schematic import is not written yet");
        }

        public static void CreatePatch(GalririoItemCoordinates item, string sideA, string sideB)
        {
            throw new NotImplementedException("the schematic import is not written yet");
        }

        public static void CreateTerm(GalririoItemCoordinates item, string sideA, string sideB)
        {
            throw new NotImplementedException("the schematic import is not written yet");
        }
    }
}

namespace BELDAVIO
{
    class RackFront
    {
        public RackFront(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool? inches, string tempInches, double X, double Y)
        {
            throw new NotImplementedException("the schematic import is not written yet");
        }
    }

    class RackRear
    {
        public RackRear(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool? inches, string tempInches, double X, double Y)
        {
            throw new NotImplementedException("the schematic import is not written yet");
        }
    }
}
