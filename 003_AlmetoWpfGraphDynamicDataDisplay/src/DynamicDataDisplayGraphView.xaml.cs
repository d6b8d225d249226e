/*
 * A WPF user control whose content is defined in XAML; the code-behind only loads that markup.
 */
using System.Windows.Controls;

namespace Almeto.Wpf.Graph.DynamicDataDisplay
{
    /// <summary>
    /// Interaction logic for DynamicDataDisplayGraphView.xaml
    /// </summary>
    public partial class DynamicDataDisplayGraphView : UserControl
    {
        public DynamicDataDisplayGraphView()
        {
            // Builds the control tree from the XAML, so it must run before any named elements are
            // accessed.
            this.InitializeComponent();
        }
    }
}
