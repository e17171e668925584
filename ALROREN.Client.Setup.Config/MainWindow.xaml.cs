using System.Windows;

namespace ALROREN.Client.Setup.Config
{
    /// <summary>
    /// 配置窗口; DataContext 为 ConfigViewModel (见 App)
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
