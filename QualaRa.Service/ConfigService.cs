/*
 * Stores per-user settings under the roaming application-data folder: a serial number and a
 * machine id in one INI section, and scheduled tasks as a JSON list. The path properties create
 * their folder or empty INI file on access. Each task call reloads the whole list, edits it and
 * writes all of it back, and nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using QualaRa.Common;
using QualaRa.IService;
using QualaRa.Model;
using Log.Common;
using QualaRa.Common.Json;
using System.Runtime.CompilerServices;

namespace QualaRa.Service
{
	public class ConfigService : IConfigService
	{
		private ILog _log;
		const string Section = "Config";
		const string SnKey = "Sn";
		const string ComputerIdKey = "ComputerId";

		public ConfigService(ILog log)
		{
			_log = log;
		}

		/// <summary>
		/// Rebuilt on every access, creating the folder if it is absent, so later file calls always
		/// find it.
		/// </summary>
		private string RootPath
		{
			get
			{
				var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleTia", "QualaRa");
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Creates an empty config.ini when it is absent, so INI reads and writes always have a
		/// file to open.
		/// </summary>
		private string ConfigPath
		{
			get
			{
				var configPath = Path.Combine(RootPath, "config.ini");
				if (!File.Exists(configPath))
					File.Create(configPath).Dispose();
				return configPath;
			}
		}

		public string GetSn()
		{
			return new IniHelper(ConfigPath).IniReadValue(Section, SnKey);
		}

		public void SaveSn(string sn)
		{
			new IniHelper(ConfigPath).IniWriteValue(Section, SnKey, sn);
		}

		/// <summary>
		/// 获取计算机唯一id
		/// </summary>
		/// <returns></returns>
		public string GetComputerId()
		{
			// The id is generated once and persisted, so later calls return the same stored id for
			// as long as config.ini keeps it.
			var configHelper = new IniHelper(ConfigPath);
			var computerId = configHelper.IniReadValue(Section, ComputerIdKey);
			if (string.IsNullOrEmpty(computerId))
			{
				computerId = ComputerUniquelyHelper.GenerateUniquelyId();
				configHelper.IniWriteValue(Section, ComputerIdKey, computerId);
			}
			return computerId;
		}

		private string TaskFilePath
		{
			get
			{
				return Path.Combine(RootPath, "TaskInfo.json");
			}
		}

		/// <summary>
		/// 获取计划任务
		/// </summary>
		/// <returns></returns>
		public IEnumerable<TaskInfo> GetTaskInfos()
		{
			// As an iterator, nothing here runs until enumeration starts. The pruned list is
			// written back only once the caller enumerates to the end.
			var filePath = TaskFilePath;
			if (!File.Exists(filePath))
			{
				_log.Info($"任务文件{filePath}不存在，获取任务信息为空");
			}
			else
			{
				var taskInfos = GetTaskInfos(filePath);
				// An empty list ends here without rewriting the file.
				if (!taskInfos.Any())
					yield break;
				var curTime = DateTime.Now;
				// Drops expired tasks. At 10:00, a task due at 09:59 or at exactly 10:00 is
				// removed.
				taskInfos.RemoveAll(taskInfo => taskInfo.ShutDownTime <= curTime);
				//时间排序
				taskInfos = taskInfos.OrderBy(m => m.ShutDownTime).ToList();
				foreach (var taskInfo in taskInfos)
				{
					yield return taskInfo;
				}
				//更新信息(其实不更新的话，下次获取时也将不包含超时的)
				taskInfos.JsonToFile(filePath);
			}
		}

		/// <summary>
		/// 添加计划任务
		/// </summary>
		/// <param name="taskInfo"></param>
		public bool AddTask(TaskInfo taskInfo)
		{
			var filePath = TaskFilePath;
			var taskInfos = GetTaskInfos(filePath);
			// Ids are not checked for duplicates, and expired tasks stay in the file until a full
			// enumeration of GetTaskInfos prunes them.
			taskInfos.Add(taskInfo);
			//写入
			taskInfos.JsonToFile(filePath);
			return true;
		}
		/// <summary>
		/// 移除任务
		/// </summary>
		/// <param name="taskInfo"></param>
		public bool RemoveTask(TaskInfo taskInfo)
		{
			var filePath = TaskFilePath;
			if (!File.Exists(filePath))
				return false;
			var taskInfos = GetTaskInfos(filePath);
			if (!taskInfos.Any())
				return false;
			// Removes every entry with this Id, and returns true even when none matched.
			taskInfos.RemoveAll(m => m.Id == taskInfo.Id);
			//写入
			taskInfos.JsonToFile(filePath);
			return true;
		}

		/// <summary>
		/// 获取计划任务
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		List<TaskInfo> GetTaskInfos(string filePath)
		{
			// Read or parse failures are logged, and a null or failed read yields an empty list,
			// so callers never receive null.
			List<TaskInfo> taskInfos = null;
			try
			{
				taskInfos = JsonExtensions.JsonFromFile<List<TaskInfo>>(filePath);
			}
			catch (Exception ex)
			{
				_log.Error(ex);
			}
			return taskInfos ?? new List<TaskInfo>();
		}
	}

}
