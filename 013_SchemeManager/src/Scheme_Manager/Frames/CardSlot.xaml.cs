/*
 * A user control whose constructor shows the given slot number text in SlotNumber_TextBlock.
 */
using System.Windows;
using System.Windows.Controls;
using System.CodeDom;

namespace Scheme_Manager.Frames
{
    public partial class CardSlot : UserControl
    {

        public CardSlot(string slotNumber)
        {
            InitializeComponent();
            this.SlotNumber_TextBlock.Text = slotNumber;
        }

    }
}
