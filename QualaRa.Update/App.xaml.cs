/*
 * Starts the updater: it either runs a self-update and exits, or, after a single-instance check,
 * resolves a background or foreground AbstractUpdate from Autofac, passes it the arguments and a
 * window-opening callback, then starts the update check.
 */
using System;
using System.Windows;
using Autofac;
using Mvvm.Common.WindowExtensions;
using QualaRa.Update.Extensions;
using QualaRa.Update.NamePipe;
using QualaRa.Update.ViewModel.UpdateModel;

namespace QualaRa.Update
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private async void App_OnStartup(object sender, StartupEventArgs e)
        {
            // Self-update builds the container with no extra registrations, runs, and exits before
            // the single-instance check or any window.
            if (e.Args.GetIsSelfUpdate())
            {
                BuilderExtensions.InitContainer(null);
                SelfUpdateExtensions.SelfUpdate();
                Environment.Exit(0);
                return;
            }

            // When CheckCanLogin returns false the process exits; Environment.Exit does not
            // return.
            if (!OnlyLoginOne.CheckCanLogin())
            {
                Environment.Exit(0);
            }

            var isBackUpdate = e.Args.GetIsBackgroundUpdate();
            var update = BuilderExtensions.InitContainer(builder =>
            {
                if (isBackUpdate)
                {
                    builder.RegisterType<BackgroundUpdate>().As<AbstractUpdate>();
                }
                else
                {
                    builder.RegisterType<ForegroundUpdate>().As<AbstractUpdate>();
                }
            }).Resolve<AbstractUpdate>();

            update.SetArgs(e.Args);
            update.RegisterOpenChildWindow(OpenUpdateWindow);
            update.StartCheckUpdate();
        }

        private void OpenUpdateWindow(string targetname, Mvvm.Common.ViewModelBase viewmodel)
        {
            // Only an UpdateViewModel opens a window, shown topmost; other view models are
            // ignored.
            if (viewmodel is UpdateViewModel)
            {
                MainWindow window = viewmodel.CreateWindow<MainWindow>().RegisterCloseButton("BtnClose")
                    .RegisterDrag("BrTitle");
                window.Topmost = true;
                window.Show();
            }
        }
    }
}
