using System.Windows;

namespace GetRackInfoFinal
{
    /// <summary>
    /// Окно со списком оборудования выбранных объектов (BrivoTo.GalririoItems)
    /// </summary>
    public partial class GetRackInfo_wpf : Window
    {
        public GetRackInfo_wpf()
        {
            InitializeComponent();
            // BrivoTo asks for the selection and builds the list when it is created.
            DataContext = new BrivoTo.BrivoTo();
        }
    }
}
