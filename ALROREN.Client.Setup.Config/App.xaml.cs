using System;
using System.Windows;
using ALROREN.Client.Setup.Config.ViewModels;

namespace ALROREN.Client.Setup.Config
{
    /// <summary>
    /// 配置工具: 打开程序目录下的 ALROREN.Client.UI.exe.config, 显示配置窗口
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ConfigViewModel viewModel;
            try
            {
                // The view model opens (and, when items are missing, repairs and saves) the config file.
                viewModel = new ConfigViewModel();
            }
            catch (Exception ex)
            {
                MessageBox.Show("打开配置文件失败: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown(1);
                return;
            }

            MainWindow window = new MainWindow();
            window.DataContext = viewModel;
            window.Show();
        }
    }
}
