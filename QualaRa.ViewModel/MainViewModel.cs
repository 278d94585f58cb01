/*
 * Central model of the main window. It loads saved shutdown tasks, keeps them ordered by shutdown
 * time in TaskItems, and starts two background loops. A once-per-second loop computes countdowns,
 * opens or closes the countdown window, and shuts the computer down when a task's time has passed.
 * An MQTT loop connects with the stored sign, turns incoming requests into new tasks, and reports
 * user activity. TaskItems is shared across threads under _lockObj, and UI changes go through the
 * injected SynchronizationContext.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Log.Common;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using Mvvm.Common;
using QualaRa.Common;
using QualaRa.Common.Json;
using QualaRa.IService;
using QualaRa.Model;

namespace QualaRa.ViewModel
{
    public class MainViewModel : ViewModelBase, IModelLoaded, IOpenWindow,IModelDialog
    {
        private readonly IConfigService _configService;
        private readonly ISignService _signService;
        private readonly ILog _log;
        private CountDownTaskModel _countDownTaskModel;
        private CancelShutDownHintViewModel _cancelShutDownHintModel;
        private SynchronizationContext _context;
        private MqttClient _mqttClient;

        public DialogModel DialogModel { get; } = new DialogModel();

        public AutoStartModel AutoStartModel { get; set; }

        private int _taskCount;

        public int TaskCount
        {
            get => _taskCount;
            set => SetProperty(ref _taskCount, value);
        }

        public ObservableCollection<TaskModel> TaskItems { get; set; } = new ObservableCollection<TaskModel>();

        public MainViewModel(IConfigService configService,
            ISignService signService,
            ILog log,
            CountDownTaskModel countDownTaskModel, SynchronizationContext context, AutoStartModel autoStartModel, CancelShutDownHintViewModel cancelShutDownModel)
        {
            _configService = configService;
            _signService = signService;
            _log = log;
            _countDownTaskModel = countDownTaskModel;
            _context = context;
            this.AutoStartModel = autoStartModel;
            this.AutoStartModel.DialogModel = this.DialogModel;
            _cancelShutDownHintModel = cancelShutDownModel;

            // Run is started from the constructor, so tasks load and the loops begin as soon as
            // the model is built, before any window loads.
            Run();
        }

        /// <summary>
        /// Guards TaskItems between enumeration on the timer thread and edits made on the UI
        /// thread. It is static, so all instances share it.
        /// </summary>
        private static readonly object _lockObj = new object();


        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Last known activity state. It starts as active, so the report sent right after
        /// connecting says active until NoActionHelper reports a change.
        /// </summary>
        private bool _isAction = true;

        private async void Run()
        {
            //读取任务信息
            var taskInfos = _configService.GetTaskInfos();

            foreach (var taskInfo in taskInfos)
            {
                // Tasks are added in stored order. AddTask's insert and the timer's choice of the
                // first near task both rely on that order being by shutdown time.
                this.TaskItems.Add(new TaskModel(taskInfo, this));
            }

            this.CalcTaskCount();
            // Both loops run forever on pool threads, and Run does not wait for them.
            Task.Run(StartCalcCountDown);
            Task.Run(StartMqtt);

            var noActionHelper = new NoActionHelper(30000, 3600000L);
            noActionHelper.NoActionStatusChanged += NoActionStatusChanged;
            noActionHelper.StartCheck();
        }

        public void Loaded()
        {
            AutoStartModel.LoadAutoStart();
        }

        /// <summary>
        /// Path for a task the user cancels: it is removed from storage and from the list, then the
        /// cancel hint window opens.
        /// </summary>
        public void RemoveTask(TaskModel model)
        {
            RemoveTaskOnly(model);
            this.OpenWindow(nameof(CancelShutDownHintViewModel), _cancelShutDownHintModel);
        }

        /// <summary>
        /// IsValid is cleared first so the timer loop stops choosing this task as closest even
        /// before it leaves the list. With isRemoveService false, the stored task is kept, which is
        /// what ShutDown uses. Only the first item with a matching Id is removed; an unknown Id
        /// leaves the list unchanged.
        /// </summary>
        public void RemoveTaskOnly(TaskModel model,bool isRemoveService = true)
        {
            model.IsValid = false;
            var taskInfo = model.TaskInfo;
            if (isRemoveService)
            {
                _configService.RemoveTask(taskInfo);
            }
           
            for (int i = 0; i < this.TaskItems.Count; i++)
            {
                if (this.TaskItems[i].TaskInfo.Id == taskInfo.Id)
                {
                    lock (_lockObj)
                    {
                        this.TaskItems.RemoveAt(i);
                    }
                    this.CalcTaskCount();
                    return;
                }
            }
        }

        /// <summary>
        /// Reached from the MQTT message handler. The insert goes through _context.Send, which
        /// blocks until the UI thread has done it.
        /// </summary>
        private void AddTask(TaskInfo taskInfo)
        {
            _configService.AddTask(taskInfo);
            var taskModel = new TaskModel(taskInfo, this);
            //从后往前排序
            var insertIndex = 0;
            // Scans from the end for the last task that is not later than the new one. Example:
            // times 10:00, 10:05 and 10:10, with a new task at 10:05. At i=3, 10:05 is not at or
            // after 10:10; at i=2 it is at or after 10:05, so the insert index is 2. A time
            // earlier than all tasks keeps index 0.
            for (int i = this.TaskItems.Count; i > 0; i--)
            {
                if (taskInfo.ShutDownTime >= this.TaskItems[i - 1].TaskInfo.ShutDownTime)
                {
                    insertIndex = i;
                    break;
                }
            }

            _context.Send(state =>
            {
                lock (_lockObj)
                {
                    this.TaskItems.Insert(insertIndex, taskModel);
                }
            }, null);
            
            this.CalcTaskCount();
        }

        /// <summary>
        /// Renumbers Index from 1 in list order, so the numbers shown stay consecutive after any
        /// insert or removal.
        /// </summary>
        private void CalcTaskCount()
        {
            this.TaskCount = this.TaskItems.Count;

            lock (_lockObj)
            {
                var index = 1;
                foreach (var taskItem in this.TaskItems)
                {
                    taskItem.Index = index++;
                }
            }
        }

        /// <summary>
        /// On each pass, under the lock, a task whose time has passed ends the scan. Otherwise the
        /// loop updates each task's text, flags tasks with 60 or fewer seconds left, and takes the
        /// first valid flagged task as closest. Example: 45.7 s left gives second 45 and
        /// IsCountDown true.
        /// </summary>
        private void StartCalcCountDown()
        {
            while (true)
            {
                Thread.Sleep(1000);

                TaskModel closestTask = null;
                TaskModel needShutDownTask = null;
                var now = DateTime.Now;
                lock (_lockObj)
                {
                    foreach (var taskModel in TaskItems)
                    {
                        var timeSpan = taskModel.TaskInfo.ShutDownTime.Subtract(now);
                        var second = (int)timeSpan.TotalSeconds;
                        // The cast truncates toward zero, so -0.5 s becomes 0. Shutdown therefore
                        // starts only once the time is at least a full second past.
                        if (second < 0)
                        {
                            needShutDownTask = taskModel;
                            break;
                        }

                        taskModel.CountDownText = timeSpan.GetText();

                        taskModel.IsCountDown = second <= 60;
                        if (closestTask == null && taskModel.IsCountDown && taskModel.IsValid)
                        {
                            closestTask = taskModel;
                            closestTask.CountDownSecond = second;
                        }

                        Thread.Sleep(1);
                    }
                }

                // These branches must stay outside the lock. Send blocks this thread until the UI
                // thread runs the removal, and that removal takes _lockObj itself.
                if (needShutDownTask != null)
                {
                    //关机
                    this.ShutDown(needShutDownTask);
                }
                else if (closestTask == null)
                {
                    // Closes the window only while it is open, so passes with no near task do not
                    // post work to the UI thread every second.
                    if (!_countDownTaskModel.IsClose())
                    {
                        _context.Send(state => { this._countDownTaskModel.Close(); }, null);
                    }
                }
                else
                {
                    //打开
                    this._countDownTaskModel.SetCurTask(closestTask);

                    // SetCurTask runs on every pass to refresh the seconds, but the window opens
                    // only once, until CloseCompleted clears IsLoad.
                    if (!this._countDownTaskModel.IsLoad())
                    {
                        _context.Send(
                            state => { this.OpenWindow(nameof(CountDownTaskModel), _countDownTaskModel); }, null
                        );
                    }
                }
            }
        }

        /// <summary>
        /// The task leaves only the list; it stays in storage. A failed shutdown is logged and the
        /// timer loop carries on.
        /// </summary>
        public void ShutDown(TaskModel taskModel)
        {
            _context.Send(state => { this.RemoveTaskOnly(taskModel,false); }, null);
            _log.Info("任务【" + taskModel.Name + "】已经到了关机时间，开始执行关机操作!");
            try
            {
                ShutDownHelper.ShutDownComputer();
            }
            catch (Exception e)
            {
                _log.Error("关机失败", e);
            }
        }

        public OpenWindowRequest OpenWindow { get; set; }

        /// <summary>
        /// Reads the sign once; without it MQTT never starts and nothing retries. Otherwise it
        /// loops until connected, replacing the client each time and waiting 5 s after a failed or
        /// throwing connect. Handlers are attached only after subscribing, and the current activity
        /// state is published once the connection is up.
        /// </summary>
        private void StartMqtt()
        {
            if (!_signService.TryGetSign(out var clientId, out var userName, out var signature, out var productKey))
            {
                _log.Info("连接mqtt参数获取失败，启动mqtt失败");
                return;
            }

            while (true)
            {
                try
                {
                    _log.Info("开始启动mqtt连接");
                    this.DisposeMqttClient();
                    this._mqttClient = CreateMqttClient(productKey);
                    this._mqttClient.Connect(clientId, userName, signature);
                    if (!this._mqttClient.IsConnected)
                    {
                        _log.Info("连接mqtt失败,停顿5s重新连接");
                        Thread.Sleep(5000);
                        continue;
                    }

                    _log.Info("连接mqtt成功,开始订阅消息");

                    SubscribeMessage(this._mqttClient);

                    this._mqttClient.ConnectionClosed += MqttClientOnConnectionClosed;
                    this._mqttClient.MqttMsgPublishReceived += MqttClientOnMqttMsgPublishReceived;
                    this._mqttClient.MqttMsgPublished += MqttClientOnMqttMsgPublished;

                    this.NoticeActionStatus();
                    _log.Info("启动mqtt成功");
                    break;
                }
                catch (Exception e)
                {
                    _log.Error("连接mqtt异常,停顿5s重新连接", e);
                    Thread.Sleep(5000);
                    continue;
                }
            }
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <param name="mqttClient"></param>
        private void SubscribeMessage(MqttClient mqttClient)
        {
            this._signService.TryGetDeviceInfo(out var productKey, out var deviceName);

            // Example: product key P and device D give /P/D/user/zldevicestate, which
            // ReceiveMessage matches by its suffix.
            var topic = "/" + productKey + "/" + deviceName + "/user/zldevicestate";
            // Subscribes to the one topic at QoS level 0.
            mqttClient.Subscribe(new[] { topic }, new byte[] { 0 });
            this._log.Info("订阅消息,topic：" + topic);
        }

        private MqttClient CreateMqttClient(string productKey)
        {
            // 端口
            int port = 1883;
            return new MqttClient(productKey + ".iot-as-mqtt.cn-shanghai.aliyuncs.com", port, true, MqttSslProtocols.TLSv1_2, null, null);
        }

        private void MqttClientOnMqttMsgPublished(object sender, MqttMsgPublishedEventArgs e)
        {
            this._log.Info($"发布消息{e.MessageId}  状态：{e.IsPublished}");
        }

        private void MqttClientOnMqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            try
            {
                var msg = Encoding.UTF8.GetString(e.Message);
                _log.Info("接收到消息：\r\ntopic:" + e.Topic + "\r\nmessage:" + msg);
                this.ReceiveMessage(e.Topic, msg);
            }
            catch (Exception exception)
            {
                this._log.Error("处理接收消息失败", exception);
            }
        }

        /// <summary>
        /// Releases the dead client and starts a fresh StartMqtt loop on a pool thread, so the
        /// connection is rebuilt with a new client.
        /// </summary>
        private void MqttClientOnConnectionClosed(object sender, EventArgs e)
        {
            this._log.Info("阿里云mqtt断开连接，重新启动连接");
            this.DisposeMqttClient();
            Task.Run(this.StartMqtt);
        }

        /// <summary>
        /// Handlers are removed before Disconnect, so closing the client here cannot reach
        /// MqttClientOnConnectionClosed and start another reconnect loop.
        /// </summary>
        private void DisposeMqttClient()
        {
            if (_mqttClient == null)
            {
                return;
            }
            this._mqttClient.ConnectionClosed -= MqttClientOnConnectionClosed;
            this._mqttClient.MqttMsgPublishReceived -= MqttClientOnMqttMsgPublishReceived;
            this._mqttClient.MqttMsgPublished -= MqttClientOnMqttMsgPublished;
            if (this._mqttClient.IsConnected)
            {
                try
                {
                    this._mqttClient.Disconnect();
                }
                catch (Exception e)
                {
                    this._log.Error(e);
                }
            }

            this._mqttClient = null;
        }

        /// <summary>
        /// Never throws. A disconnected client and any publish exception are both logged and return
        /// false.
        /// </summary>
        private bool Publish(string topic, string message)
        {
            try
            {
                if (!_mqttClient.IsConnected)
                {
                    this._log.Info($"mqtt连接失败，发布消息失败，详情如下:\r\ntopic:{topic}\r\nmessage:{message}");
                    return false;
                }

                var messageId = this._mqttClient.Publish(topic, Encoding.UTF8.GetBytes(message));
                this._log.Info($"发布消息完成,详情如下：\r\ntopic:{topic}\r\nmessage:{message}\r\n发送生成的id:{messageId}");
                return true;
            }
            catch (Exception e)
            {
                this._log.Error($"发布消息失败,消息详情如下：\r\ntopic:{topic}\r\nmessage:{message}", e);
                return false;
            }
        }

        private bool GetIsConnectMqtt()
        {
            if (this._mqttClient == null)
            {
                return false;
            }

            return this._mqttClient.IsConnected;
        }

        /// <summary>
        /// Only topics ending in user/zldevicestate are handled, and the JSON body becomes a new
        /// task.
        /// </summary>
        private void ReceiveMessage(string topic, string message)
        {
            if (topic.EndsWith("user/zldevicestate"))
            {
                var shutDownInfo = message.JsonFromString<ShutDownInfo>();
                this.AddTask(this.CreateTaskInfo(shutDownInfo));
            }
        }

        /// <summary>
        /// A missing, zero or negative CountDownTime is set to 60000 ms and named as an immediate
        /// shutdown, so even that case gets a one-minute countdown. Example: CountDownTime 300000
        /// gives ShutDownTime now plus 5 minutes. The passed ShutDownInfo is changed in place.
        /// </summary>
        private TaskInfo CreateTaskInfo(ShutDownInfo shutDownInfo)
        {
            var now = DateTime.Now;
            string name = null;
            if (!shutDownInfo.CountDownTime.HasValue || shutDownInfo.CountDownTime.Value <= 0)
            {
                shutDownInfo.CountDownTime = 60 * 1000;
                name = "立即关机";
            }
            else
            {
                name = "定时关机";
            }

            return new TaskInfo()
            {
                Id = Guid.NewGuid().ToString("N"),
                Name = name,
                ShutDownTime = now.AddMilliseconds(shutDownInfo.CountDownTime.Value)
            };
        }

        /// <summary>
        /// Reports only real changes, and only while connected. A change made while disconnected is
        /// kept in _isAction and sent by StartMqtt after the next connect.
        /// </summary>
        private void NoActionStatusChanged(object sender, NoActionEventArgs args)
        {
            if (this._isAction == args.IsAction)
            {
                return;
            }

            this._isAction = args.IsAction;
            if (!this.GetIsConnectMqtt())
            {
                return;
            }

            this.NoticeActionStatus();
        }

        private void NoticeActionStatus()
        {
            var isAction = _isAction;
            this._log.Info($"检测到鼠标键盘无动作状态改变，需要通知云端，当前状态为:{isAction}");
            var deviceStatusInfo = this.GetDeviceStatusInfo(isAction);
            Publish("/" + deviceStatusInfo.Productkey + "/" + deviceStatusInfo.DeviceName + "/user/zldevice",
                deviceStatusInfo.JsonToString());
        }

        private DeviceStatusInfo GetDeviceStatusInfo(bool isAction)
        {
            _signService.TryGetDeviceInfo(out var productKey, out var deviceName);
            return new DeviceStatusInfo()
            {
                Time = DateTime.Now,
                Productkey = productKey,
                DeviceName = deviceName,
                OnlineState = isAction ? "1" : "2"
            };
        }
    }
}
