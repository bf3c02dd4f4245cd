/*
 * Read-voice settings screen. Besides picking and changing its settings it reads the sample text
 * (FunctionalItem:ReadSample) with the chosen voice: ConfigInfo.ReadoutValueUpdate turns the chosen
 * voice, speed, pitch and volume into numbers (CurrentReadInfo), these are written into the sound
 * settings file (Properties.Settings SoundSettingFile, where the speech host takes its voice values)
 * through the settings' own Refers, and the KEDAPControl asks for the readout. The file as it was
 * before the first trial is kept; PostProcessing puts it back, so the file again holds the saved
 * settings. The trial also ends when the screen is taken out of the form's panel.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    public class SoundSettingUserCtrl : BaseUserCtrl
    {
        private Label labelSample;

        /// <summary>
        /// 試聴前の音声設定ファイルの内容（試聴中のみ）
        /// </summary>
        private byte[] _soundFileBackup;

        public SoundSettingUserCtrl()
            : base("読上げ設定", new string[][] {
                new string[] { "SoundFunction", "読上げ", "" },
                new string[] { "ReadType", "優先の選択", "" },
                new string[] { "ReadVoiceType", "声の性別", "" },
                new string[] { "ReadSpeedType", "読上げ速度", "" },
                new string[] { "ReadVoicePitch", "声の高低", "" },
                new string[] { "ReadVolume", "読上げ音量", "" } })
        {
            this.labelSample = new Label();
            this.labelSample.Dock = DockStyle.Bottom;
            this.labelSample.Name = "labelSample";
            this.labelSample.Height = 100;
            this.labelSample.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelSample.Text = ConfigInfo.Instance.ReadoutSampleText;
            this.Controls.Add(this.labelSample);
        }

        private static string SoundSettingFilePath
        {
            get { return Path.Combine(ALMEVIKUtils.DenNoSinDataFolder, Properties.Settings.Default.SoundSettingFile); }
        }

        public override void Command(string command)
        {
            if (SettingAPForm.StrCompare(command, "FunctionalItem:ReadSample"))
            {
                this.ReadSample();
                return;
            }
            base.Command(command);
        }

        /// <summary>
        /// 選んだ声でサンプル文を読み上げる（試聴）
        /// </summary>
        private void ReadSample()
        {
            Cmn.In("SoundSettingUserCtrl:ReadSample()");
            try
            {
                ConfigInfo config = ConfigInfo.Instance;
                KEDAPControl apControl = ALMEVIKUtils.GetApControl();
                if (apControl != null && config.ReadoutValueUpdate())
                {
                    if (this._soundFileBackup == null)
                    {
                        this._soundFileBackup = File.ReadAllBytes(SoundSettingFilePath);
                    }
                    ConfigInfo.ReadInfo info = config.CurrentReadInfo;
                    WriteVoiceValue(config.ReadVoiceType, info.Kind);
                    WriteVoiceValue(config.ReadSpeedType, info.Speed);
                    WriteVoiceValue(config.ReadVoicePitch, info.Pitch);
                    WriteVoiceValue(config.ReadVolume, info.Volume);
                    apControl.Readout(config.ReadoutSampleText);
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "SoundSettingUserCtrl:ReadSample()");
            }
            Cmn.Out("SoundSettingUserCtrl:ReadSample():END");
        }

        private static void WriteVoiceValue(SettingItem item, int value)
        {
            Hashtable hs = new Hashtable();
            hs.Add("1", value.ToString());
            item.SettingTag.RefersTag.SetCurrentSettingData(ref hs);
        }

        /// <summary>
        /// 試聴を終え、音声設定ファイルを保存済みの設定に戻す
        /// </summary>
        public void PostProcessing()
        {
            Cmn.In("SoundSettingUserCtrl:PostProcessing()");
            try
            {
                if (this._soundFileBackup != null)
                {
                    File.WriteAllBytes(SoundSettingFilePath, this._soundFileBackup);
                    this._soundFileBackup = null;
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "SoundSettingUserCtrl:PostProcessing()");
            }
            Cmn.Out("SoundSettingUserCtrl:PostProcessing():END");
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (this.Parent == null)
            {
                this.PostProcessing();
            }
        }
    }
}
