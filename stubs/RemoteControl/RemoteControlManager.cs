/*
 * Stand-in for the infrared remote controller (namespace AlneTia.DSyscon.RemoteControl), a device
 * that can't be had here; written from DALROVEL's calls. Initialize reads the manager settings file:
 *   <RemoteControlManager>
 *     <Device Maker="..." Model="..."><Function ID="101" Button="Power"/>...</Device>...
 *   </RemoteControlManager>
 * EnumerateFunction lists those functions (ID, maker, model, button). RunCommand "transmits" one:
 * it appends "RunCommand <ID> <maker> <model> <button>" to the log ($REMOTE_STUB_LOG when set,
 * otherwise REMOTECONTROL.LOG in the DEN log folder) and calls back. An unknown ID gives
 * IllegalFunction, an unparsable settings file NoConfigData, one without valid functions BadConfig.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace AlneTia.DSyscon.RemoteControl
{
    /// <summary>リモコン操作の結果</summary>
    public enum ErrorCode
    {
        SUCCESS,
        DEVICE_IS_BUSY,
        DRIVER_ALREADY_INITIALIZED,
        DEVICE_ALREADY_INITIALIZED,
        Ok,
        NoSupportHW,
        BadConfig,
        Busy,
        NoResource,
        FatalError,
        File,
        Initialized,
        NoConfigData,
        IllegalParam,
        IllegalPath,
        IllegalVersion,
        IllegalDevice,
        IllegalFunction,
        NoResponse,
        NoMemory,
        OutOfRange,
        SecurityError,
        UserCancel,
        Timeout,
        General,
        NotInitialized,
        LoadBackup,
        LoadFactory,
        Unknown,
    }

    /// <summary>送信の結果を受け取る</summary>
    public delegate void RemoteControlCallback(ErrorCode error);

    /// <summary>リモコン機能（機器のボタン一つ）</summary>
    public interface IDataInformation
    {
        uint ID { get; }
        string Maker { get; }
        string Model { get; }
        string Button { get; }
    }

    public class DataInformation : IDataInformation
    {
        public DataInformation(uint id, string maker, string model, string button)
        {
            ID = id;
            Maker = maker;
            Model = model;
            Button = button;
        }

        public uint ID { get; private set; }
        public string Maker { get; private set; }
        public string Model { get; private set; }
        public string Button { get; private set; }
    }

    public class RemoteControlManager
    {
        private List<List<DataInformation>> devices;

        /// <summary>Error と同じかそれより詳しいとき、失敗もログに書く</summary>
        public TraceLevel LogLevel { get; set; }

        public ErrorCode Initialize(string settingFile)
        {
            if (devices != null)
            {
                return ErrorCode.DRIVER_ALREADY_INITIALIZED;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(settingFile);
            }
            catch (XmlException)
            {
                return Fail(ErrorCode.NoConfigData, "Initialize " + settingFile);
            }
            catch (Exception)
            {
                return Fail(ErrorCode.File, "Initialize " + settingFile);
            }
            List<List<DataInformation>> read = new List<List<DataInformation>>();
            int count = 0;
            foreach (XmlElement device in doc.SelectNodes("RemoteControlManager/Device"))
            {
                List<DataInformation> functions = new List<DataInformation>();
                foreach (XmlElement function in device.SelectNodes("Function"))
                {
                    uint id;
                    if (!uint.TryParse(function.GetAttribute("ID"), out id))
                    {
                        return Fail(ErrorCode.BadConfig, "Initialize " + settingFile + " ID=" + function.GetAttribute("ID"));
                    }
                    functions.Add(new DataInformation(id, device.GetAttribute("Maker"), device.GetAttribute("Model"), function.GetAttribute("Button")));
                }
                count += functions.Count;
                read.Add(functions);
            }
            if (count == 0)
            {
                return Fail(ErrorCode.BadConfig, "Initialize " + settingFile);
            }
            devices = read;
            return ErrorCode.SUCCESS;
        }

        /// <summary>device 0 は全機器、1 以降は設定ファイルの n 番目の機器の機能を返す</summary>
        public ErrorCode EnumerateFunction(int device, out IDataInformation[] functions)
        {
            functions = new IDataInformation[0];
            if (devices == null)
            {
                return Fail(ErrorCode.NotInitialized, "EnumerateFunction");
            }
            if (device < 0 || device > devices.Count)
            {
                return Fail(ErrorCode.IllegalDevice, "EnumerateFunction " + device);
            }
            List<IDataInformation> list = new List<IDataInformation>();
            for (int i = 0; i < devices.Count; i++)
            {
                if (device == 0 || device == i + 1)
                {
                    list.AddRange(devices[i].ToArray());
                }
            }
            functions = list.ToArray();
            return ErrorCode.SUCCESS;
        }

        /// <summary>機能 id を送信する。parameter は使わない（DALROVEL は null を渡す）</summary>
        public ErrorCode RunCommand(uint id, object parameter, RemoteControlCallback callback)
        {
            if (devices == null)
            {
                return Fail(ErrorCode.NotInitialized, "RunCommand " + id);
            }
            foreach (List<DataInformation> functions in devices)
            {
                foreach (DataInformation f in functions)
                {
                    if (f.ID == id)
                    {
                        Log("RunCommand " + f.ID + " " + f.Maker + " " + f.Model + " " + f.Button);
                        if (callback != null)
                        {
                            callback(ErrorCode.SUCCESS);
                        }
                        return ErrorCode.SUCCESS;
                    }
                }
            }
            return Fail(ErrorCode.IllegalFunction, "RunCommand " + id);
        }

        private ErrorCode Fail(ErrorCode error, string what)
        {
            if (LogLevel >= TraceLevel.Error)
            {
                Log(what + " -> " + error);
            }
            return error;
        }

        private static void Log(string line)
        {
            string log = Environment.GetEnvironmentVariable("REMOTE_STUB_LOG");
            if (string.IsNullOrEmpty(log))
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DALMEZA", "DEN", "LOG");
                Directory.CreateDirectory(folder);
                log = Path.Combine(folder, "REMOTECONTROL.LOG");
            }
            File.AppendAllText(log, line + Environment.NewLine);
        }
    }
}
