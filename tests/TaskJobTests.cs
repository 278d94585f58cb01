/*
 * Loads stored tasks into MainViewModel and follows the earliest one through its countdown and
 * cancellation. Tasks go into ConfigService's file first, then the view model is built from it.
 * Window openings are captured through OpenWindow instead of being shown. Cancelling the task must
 * update both the on-screen list and the stored file.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Log.Common.Log4Net;
using Mvvm.Common;
using QualaRa.Model;
using QualaRa.Service;
using QualaRa.ViewModel;
using Xunit;

namespace QualaRa.Tests
{
    [Collection(AppStateCollection.Name)]
    public class TaskJobTests
    {
        [Fact]
        public void StoredTasksLoadInOrder_CountdownOpens_CancelRemovesTask()
        {
            TestEnvironment.ResetConfig();
            // Clears any sign an earlier test stored, so the MQTT loop ends at once.
            new MqttSignService().SaveSign(new DeviceInfo());
            var log = new Log4NetLog();
            var config = new ConfigService(log);
            var now = DateTime.Now;
            // The tasks are added out of order. The one that expired a minute ago is not loaded,
            // and the other two are listed by shutdown time with indexes starting at 1.
            config.AddTask(new TaskInfo { Id = "later", Name = "定时关机", ShutDownTime = now.AddHours(5) });
            config.AddTask(new TaskInfo { Id = "expired", Name = "定时关机", ShutDownTime = now.AddMinutes(-1) });
            config.AddTask(new TaskInfo { Id = "soon", Name = "立即关机", ShutDownTime = now.AddSeconds(50) });

            // A blocking collection lets this thread wait on window openings that the view model
            // raises from other threads.
            var opened = new BlockingCollection<(string Name, ViewModelBase Model)>();
            var hintModel = new CancelShutDownHintViewModel(new AutoStartModel(log));
            // The base SynchronizationContext posts callbacks to the thread pool, so nothing here
            // depends on a UI dispatcher.
            var main = new MainViewModel(config, new MqttSignService(), log, new CountDownTaskModel(),
                new SynchronizationContext(), new AutoStartModel(log), hintModel);
            main.OpenWindow = (name, model) => opened.Add((name, model));
            try
            {
                Assert.Equal(new[] { "soon", "later" }, main.TaskItems.Select(m => m.TaskInfo.Id));
                Assert.Equal(new[] { 1, 2 }, main.TaskItems.Select(m => m.Index));
                Assert.Equal(2, main.TaskCount);

                // Waits up to five seconds for the countdown window that the 50-second task brings
                // up.
                Assert.True(opened.TryTake(out var countDown, 5000));
                Assert.Equal(nameof(CountDownTaskModel), countDown.Name);
                // The countdown is 50 seconds minus whatever time has passed since the task was
                // added, so the test allows 40 to 50.
                Assert.InRange(((CountDownTaskModel)countDown.Model).CountDownSecond, 40, 50);
                Assert.True(main.TaskItems[0].IsCountDown);
                Assert.False(main.TaskItems[1].IsCountDown);

                // Cancelling opens the hint window with the exact hintModel instance given to the
                // constructor. It also drops the task from the list and from TaskInfo.json.
                main.TaskItems[0].CancelTaskCommand.Execute(null);

                Assert.Contains(opened.ToArray(), m => m.Name == nameof(CancelShutDownHintViewModel) && m.Model == hintModel);
                Assert.Equal(new[] { "later" }, main.TaskItems.Select(m => m.TaskInfo.Id));
                Assert.Equal(new[] { "later" }, config.GetTaskInfos().Select(m => m.Id));
            }
            finally
            {
                // Nothing may stay in the list for the countdown loop to bring due.
                foreach (var task in main.TaskItems.ToList())
                    main.RemoveTaskOnly(task);
            }
        }
    }
}
