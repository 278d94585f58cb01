/*
 * Periodically launches the external update program named by AppSettingInfo.UpdateName, found in
 * the app's base directory. StartCheck checks that the file exists and hands a loop to the thread
 * pool. The loop launches the program once with no arguments after 10 seconds, then with the
 * argument "0" every 10 minutes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Log.Common;
using QualaRa.Model.Config;

namespace QualaRa.View
{
    public class CheckUpdateOnTime
    {
        private AppSettingInfo _appSettingInfo;
        private ILog _log;

        public CheckUpdateOnTime(AppSettingInfo info, ILog log)
        {
            _log = log;
            _appSettingInfo = info;
           
        }

        public void StartCheck()
        {
            var updateExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _appSettingInfo.UpdateName);
            // A missing file is logged and no background loop starts.
            if (!File.Exists(updateExePath))
            {
                _log.Info("没有找到更新程序，检测更新失败,检测位置：\r\n" + updateExePath);
                return;
            }
            Task.Run(() => Check(updateExePath));

            
        }

        private void Check(string updateExePath)
        {
           
            // Launch failures are caught inside StartUpdateProgram. Only an exception from a sleep
            // or from logging reaches this catch, and that ends the loop for good.
            try
            {
                Thread.Sleep(10000);
                _log.Info("登录启动更新程序");
                StartUpdateProgram(updateExePath,true);
                while (true)
                {
                    // 10 * 60 * 1000 ms is 600,000 ms, which is ten minutes. The loop holds a pool
                    // thread for the rest of the process.
                    Thread.Sleep(10 * 60 * 1000);
                    _log.Info("开始启动更新程序后台更新");
                    StartUpdateProgram(updateExePath,false);
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            
        }

        private void StartUpdateProgram(string updateExePath,bool isFirst)
        {
            try
            {
                var info = new ProcessStartInfo();
                info.UseShellExecute = false;
                info.FileName = updateExePath;
                if (!isFirst)
                {
                    info.Arguments = "0";
                }
                // The launched process is not waited for, so each interval starts a new one
                // regardless of the previous run. Its handle is released at once.
                Process.Start(info)?.Dispose();
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }
    }
}
