using System;
using System.IO;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using Log.Common;
using Log.Common.Log4Net;
using QualaRa.Common.Json;
using QualaRa.Update.Model;
using QualaRa.Update.ViewModel.UpdateModel;

namespace QualaRa.Update.Extensions
{
    public static class BuilderExtensions
    {
        /// <summary>
        /// Registers the log, the two JSON files beside the updater (read on first resolve) and
        /// the update view model, then what builderAction adds (null adds nothing), and sets the
        /// service locator.
        /// </summary>
        public static IContainer InitContainer(Action<ContainerBuilder> builderAction)
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<Log4NetLog>().As<ILog>().SingleInstance();
            builder.Register(c => JsonExtensions.JsonFromFile<UpdateConfigInfo>(Path.Combine(UpdateExtensions.BaseDirectory, UpdateExtensions.ConfigFileName))).SingleInstance();
            builder.Register(c => JsonExtensions.JsonFromFile<ProductVersionInfo>(Path.Combine(UpdateExtensions.BaseDirectory, UpdateExtensions.VersionFileName))).SingleInstance();
            builder.RegisterType<UpdateViewModel>();
            builderAction?.Invoke(builder);
            var container = builder.Build();
            ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(container));
            return container;
        }
    }
}
