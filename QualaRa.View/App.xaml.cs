/*
 * Boots the WPF app. The startup handler runs a single-login check, builds the Autofac container,
 * publishes it through CommonServiceLocator, starts the periodic update launcher and then awaits
 * StartProcedure. BuilderExtensions holds all the registrations. The returned container and the
 * global ServiceLocator wrap the same container, so a singleton resolved either way is the same
 * instance.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using Log.Common;
using Log.Common.Log4Net;
using Mvvm.Common.WindowExtensions;
using QualaRa.Common.NamePipe;
using QualaRa.IService;
using QualaRa.Service;
using QualaRa.ServiceWeb;
using QualaRa.View.Dialog;
using QualaRa.ViewModel;

namespace QualaRa.View
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private async void App_OnStartup(object sender, StartupEventArgs e)
        {
            // When OnlyLoginOne.CheckCanLogin returns false, the process ends at once with exit
            // code 0, before any container or window exists.
            if (!OnlyLoginOne.CheckCanLogin())
            {
                Environment.Exit(0);
                return;
            }

            // With OnExplicitShutdown, closing the last window does not end the app.
            // StartProcedure's modal dialogs close before the tray icon, which is not a window,
            // takes over.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            var initContainer = BuilderExtensions.InitContainer();
            initContainer.Resolve<CheckUpdateOnTime>().StartCheck();
            await initContainer.Resolve<StartProcedure>().Run();
        }
    }

    static class BuilderExtensions
    {
        public static IContainer InitContainer()
        {
            var builder = new ContainerBuilder();
            var container =builder
                .ConfigureBuilder()
                .ConfigAppSettingBuilder()
                .Build();

            // The provider builds a new AutofacServiceLocator on each access. Each one wraps this
            // single container, so ServiceLocator.Current in StartProcedure sees these
            // registrations.
            var locatorProvider = new ServiceLocatorProvider(() => new AutofacServiceLocator(container));
            ServiceLocator.SetLocatorProvider(locatorProvider);
            return container;
        }
        private static ContainerBuilder ConfigureBuilder( this ContainerBuilder builder)
        {
            builder.RegisterType<Log4NetLog>().As<ILog>().SingleInstance();
            builder.RegisterType<Dialog.DefaultShowDialog>().As<IShowDialog>();
            builder.RegisterType<ConfigService>().As<IConfigService>();
            builder.RegisterType<RegisterService>().As<IRegisterService>();
            builder.RegisterType<MqttSignService>().As<ISignService>();

            builder.RegisterType<StartProcedure>().SingleInstance();

            builder.RegisterType<MainViewModel>().SingleInstance();
            builder.RegisterType<RegistViewModel>();
            builder.RegisterType<DeviceErrorHintViewModel>();

            builder.RegisterType<StartNotifyIcon>().SingleInstance();
            builder.RegisterType<NotifyIconViewModel>().SingleInstance();

            builder.RegisterType<CountDownTaskModel>();
            builder.RegisterType<ServiceClientDefault>().As<ServiceWeb.AbstractServiceBase>();
            builder.RegisterType<CancelShutDownHintViewModel>();
            builder.RegisterType<AutoStartModel>();
            // The context is captured while the builder is configured, inside the startup handler
            // on the UI thread. It is registered as a singleton SynchronizationContext so
            // consumers can post back to that thread.
            var curContext = SynchronizationContext.Current;
            builder.Register(c => curContext).SingleInstance();
            builder.RegisterType<CheckUpdateOnTime>();
            return builder;
        }

        private static ContainerBuilder ConfigAppSettingBuilder(this ContainerBuilder builder)
        {
            // The file is read when AppSettingInfo is first resolved, not here. SingleInstance
            // keeps that one result for the life of the process.
            builder.Register(c => Common.Json.JsonExtensions
                .JsonFromFile<Model.Config.AppSettingInfo>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json"))
            ).SingleInstance();
            return builder;
        }
    }
}
