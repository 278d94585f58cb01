using System.Collections.Generic;
using QualaRa.Model;

namespace QualaRa.IService
{
    /// <summary>
    /// Local settings: the registered SN, the computer id and the stored shutdown tasks.
    /// </summary>
    public interface IConfigService
    {
        string GetSn();

        void SaveSn(string sn);

        string GetComputerId();

        IEnumerable<TaskInfo> GetTaskInfos();

        bool AddTask(TaskInfo taskInfo);

        bool RemoveTask(TaskInfo taskInfo);
    }
}
