using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.ComponentModel;

namespace Mvvm.Common.WindowExtensions
{
    /// <summary>
    /// Window에 관한 확장 메서드
    /// </summary>
    public static partial class WindowExtensions
    {
        /// <summary>
        /// ViewModelBase를 ViewModel로 가지고 있는 T Window를 생성
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <returns></returns>
        public static T CreateWindow<T>(this ViewModelBase model) where T : Window
        {
            // T needs a public parameterless constructor, or CreateInstance throws.
            var window = Activator.CreateInstance<T>();
            window.DataContext = model;
            // The model is registered against the window after it becomes the DataContext.
            RegisterContext(window, model);

            return window;
        }

        /// <summary>
        /// 커스템 윈도우에서 드레그 이펙트를 만든다.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="uiElementName">커스텀 윈도우의 Border 이면 적용되기 때문에 안의 내용에 레이아웃이 적용되는 컨텐츠는 올수가 없다. 타이틀 바의 이름을 적용해야함</param>
        /// <returns></returns>
        public static T RegisterDrag<T>(this T t, string uiElementName = "BrTitle") where T: Window
        {
            // The title bar is searched only after Loaded, when the visual tree exists; no match
            // leaves the window without drag.
            t.Loaded += (sender, args) =>
            {
                //mouse down 항목 적용
                var component = FindVisualChildByName<UIElement>(t, uiElementName);
                if (component == null) return;

                component.MouseLeftButtonDown += (s, e) =>
                {
                    // DragMove throws unless the left button is down, so the state is checked
                    // first.
                    if (e.LeftButton == MouseButtonState.Pressed)
                        t.DragMove();
                };
            };

            return t;
        }

        /// <summary>
        /// 커스템 윈도우에서 타이틀 바의 최소화에 이펙트를 만든다.
        /// </summary>
        /// <typeparam name="T"></typeparam>,
        /// <param name="t"></param>
        /// <param name="minButtonName">커스텀 윈도우의 Button 이면 적용되기 때문에 안의 내용에 레이아웃이 적용되는 컨텐츠는 올수가 없다. 타이틀 바의 최소화 버튼의 이름을 적용해야함</param>
        /// <returns></returns>
        public static T RegisterMinButton<T>(this T t, string minButtonName = "BtnMin") where T : Window
        {
            t.Loaded += (sender, args) =>
            {
                //click 항목 적용
                var button = FindVisualChildByName<Button>(t, minButtonName);
                if (button == null) return;

                button.Click += (s, e) =>
                {
                    t.WindowState = WindowState.Minimized;
                };
            };

            return t;
        }

        /// <summary>
        /// 커스템 윈도우에서 타이틀 바의 닫기에 이펙트를 만든다.
        /// </summary>
        /// <typeparam name="T"></typeparam>,
        /// <param name="t"></param>
        /// <param name="closeButtonName">커스텀 윈도우의 Button 이면 적용되기 때문에 안의 내용에 레이아웃이 적용되는 컨텐츠는 올수가 없다. 타이틀 바의 닫기 버튼의 이름을 적용해야함</param>
        /// <returns></returns>
        public static T RegisterCloseButton<T>(this T t, string closeButtonName = "BtnClose") where T : Window
        {
            t.Loaded += (sender, args) =>
            {
                //click 항목 적용
                var button = FindVisualChildByName<Button>(t, closeButtonName);
                if (button == null) return;

                button.Click += (s, e) =>
                {
                    t.Close();
                };
            };

            return t;
        }

        /// <summary>
        /// 모델 안에 있는 컴포넌트 명으로 하위 모델 찾아서 실행 이펙트를 등록한다.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="openRequest"></param>
        /// <returns></returns>
        public static T RegisterOpenChildWindow<T>(this T t, OpenWindowRequest openRequest) where T : IOpenWindow
        {
            // Replaces any earlier handler rather than adding to it.
            t.OpenWindow = openRequest;
            return t;
        }

        /// <summary>
        /// 모델 안에 있는 컴포넌트 명으로 하위 모델 찾아서 실행 이펙트를 등록한다.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public static T RegisterOpenChildWindow<T>(this T t, OpenWindowRequestInParent request) where T : Window
        {
            // Does nothing when the DataContext is not an IOpenWindow, so set the DataContext
            // before calling this.
            if (t.DataContext is IOpenWindow model)
            {
                model.OpenWindow = (name, viewModel) =>
                {
                    // The window is captured so the request always gets this window as the parent.
                    request.Invoke(name, viewModel, t);
                };
            }

            return t;
        }

        #region not public methods
        private static bool ShowDialog(this Window window, string message, string caption, string okButtonStr)
        {
            // On another thread the call is sent to the window's dispatcher and the same method
            // runs again there, blocking until the user answers.
            if (window.CheckAccess())
            {
                IShowDialog manager;

                try
                {
                    // Any failure to resolve, including no locator being set, falls back to the
                    // standard message box.
                    manager = CommonServiceLocator.ServiceLocator.Current.GetInstance<IShowDialog>();
                }
                catch (Exception)
                {
                    manager = new DefaultShowDialog();
                }

                return manager.ShowDialog(window, message, caption, okButtonStr);
            }

            return window.Dispatcher.Invoke(() =>
            {
                return window.ShowDialog(message, caption, okButtonStr);
            });
        }

        private static bool? ShowDialogResult(this Window window, string message, string caption, string okButtonStr, string cancelButtonStr)
        {
            if (window.CheckAccess())
            {
                IShowDialog manager;

                try
                {
                    manager = CommonServiceLocator.ServiceLocator.Current.GetInstance<IShowDialog>();
                }
                catch (Exception)
                {
                    manager = new DefaultShowDialog();
                }

                return manager.ShowDialogResult(window, message, caption, okButtonStr, cancelButtonStr);
            }

            return window.Dispatcher.Invoke(() =>
            {
                return window.ShowDialogResult(message, caption, okButtonStr, cancelButtonStr);
            });
        }

        public static bool GetIsInDesignMode(this DependencyObject control)
        {
#pragma warning disable S2696
            return DesignerProperties.GetIsInDesignMode(control);
#pragma warning restore S2696

        }
        #endregion
    }
}
