using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DENCFGEU;
using Xunit;

namespace DENCFGEU.Tests
{
    /// <summary>One test per job of the settings program, driven through its form and button panel.</summary>
    [Collection("DENCFGEU")]
    public class JobTests
    {
        /// <summary>
        /// Reads the whole sound settings file on every use, so each assert sees what was written
        /// since the previous read.
        /// </summary>
        private static string[] IniLines { get { return File.ReadAllLines(Installed.Ini); } }

        /// <summary>
        /// Single throws unless exactly one line of the system settings file holds a FontSize
        /// element; the trimmed line is compared whole, tag and font name included.
        /// </summary>
        private static string SystemFontSize
        {
            get { return File.ReadAllLines(Path.Combine(Installed.Xml, "DENNOSIN.XML")).Single(l => l.Contains("<FontSize>")).Trim(); }
        }

        [Fact]
        public void OpensFullScreenWithPreviewOfTheTargetFilesValues()
        {
            // The prepare step edits the INI before the settings are read, so the last preview row
            // shows 小さい from Volume=3 instead of the shipped 大きい.
            using (App app = new App(() => File.WriteAllText(Installed.Ini, File.ReadAllText(Installed.Ini).Replace("Volume=7", "Volume=3"))))
            {
                // Compares with the bounds of the screen holding the origin, so the form must
                // cover that screen exactly.
                Assert.Equal(Screen.GetBounds(new Point(0, 0)).Size, app.Form.Size);
                Assert.IsType<PreviewUserCtrl>(app.Upper);
                // Column 2 of the preview grid holds each value as displayed, unit included, in
                // the same order as the ten items of the basic and readout screens.
                Assert.Equal(new[] { "14 ポイント", "1.0 秒", "大きい", "等倍", "すべて読上げる", "操作優先", "女性", "普通", "普通", "小さい" },
                    app.Column(2));
                // The panel starts on the main menu, whose buttons the other tests click.
                Assert.Equal("MainMenu", app.Panel.CurrentMenuName);
            }
        }

        [Fact]
        public void EachSettingsMenuOpensItsScreenAndLeadsBack()
        {
            using (App app = new App())
            {
                // Each tuple is a menu button's text, with the line break it shows, the panel menu
                // it must switch to, and the control the upper panel must then show.
                foreach (Tuple<string, string, Type> menu in new[] {
                    Tuple.Create("基本設定", "BasicSettingMenu", typeof(BasicSettingUserCtrl)),
                    Tuple.Create("読上げ\n設定", "ReadVoiceSettingMenu", typeof(SoundSettingUserCtrl)),
                    Tuple.Create("拡張設定", "ExtensionSettingMenu", typeof(ExtensionSettingUserCtrl)) })
                {
                    app.Click(menu.Item1);
                    Assert.IsType(menu.Item3, app.Upper);
                    Assert.Equal(menu.Item2, app.Panel.CurrentMenuName);
                    // Opening a screen selects its first row.
                    Assert.Equal(0, app.SelectedRow);
                    // 戻る must restore both the preview and the main menu, so the next tuple starts
                    // from the same state.
                    app.Click("戻る");
                    Assert.IsType<PreviewUserCtrl>(app.Upper);
                    Assert.Equal("MainMenu", app.Panel.CurrentMenuName);
                }
            }
        }

        [Fact]
        public void EverySettingCanBePickedAndChanged()
        {
            using (App app = new App())
            {
                // Each tuple pairs a screen's item buttons with the ConfigInfo item names in the
                // same order; index i is also the grid row that button selects.
                foreach (Tuple<string, string[], string[]> screen in new[] {
                    Tuple.Create("基本設定", new[] { "文字の\n大きさ", "スキャン\n速度", "文字盤の\n大きさ", "文字盤\n拡大表示" },
                        new[] { "FontSize", "ScanSpeed", "MojiPanelSize", "MojiPanelScale" }),
                    Tuple.Create("読上げ\n設定", new[] { "読上げ", "優先の\n選択", "声の\n性別", "読上げ\n速度", "声の\n高低", "読上げ\n音量" },
                        new[] { "SoundFunction", "ReadType", "ReadVoiceType", "ReadSpeedType", "ReadVoicePitch", "ReadVolume" }),
                    Tuple.Create("拡張設定", new[] { "ブラウザ\n大きさ", "検索\nエンジン", "Windows\nパネル" },
                        new[] { "BrowserPanelSize", "BrowserSearchEngine", "WinCtrlPanel" }) })
                {
                    app.Click(screen.Item1);
                    for (int i = 0; i < screen.Item2.Length; i++)
                    {
                        // Read before the click, so the change is measured on the singleton and
                        // not only on the grid.
                        string before = app.Config.GetCurrentDataByItemName(screen.Item3[i]);
                        app.Click(screen.Item2[i]);
                        Assert.Equal(i, app.SelectedRow);
                        app.Click("次の値");
                        string after = app.Config.GetCurrentDataByItemName(screen.Item3[i]);
                        Assert.NotEqual(before, after);
                        // StartsWith takes the new value as the prefix and the cell as the text,
                        // so a unit after the value in column 1 is allowed.
                        Assert.StartsWith(after, app.Column(1)[i]);
                    }
                    app.Click("戻る");
                }
                // After one change on every item the singleton reports changes; the reload test
                // checks it turns false again.
                Assert.True(app.Config.CheckAllModifyFlag());
            }
        }

        [Fact]
        public void ValueMovesRoundItsChoicesAndRepeatsWhileTheSwitchScans()
        {
            using (App app = new App())
            {
                app.Click("基本設定");
                app.Click("文字盤\n拡大表示");
                // From the shipped 等倍 one step gives 2倍.
                app.Click("次の値");
                Assert.Equal("2倍", app.Config.GetCurrentDataByItemName("MojiPanelScale"));
                app.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);   // the repeat runs 次の値 again: round to the first
                Assert.Equal("等倍", app.Config.GetCurrentDataByItemName("MojiPanelScale"));
                app.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);   // ends the repeat
                // With the repeat ended, a scan only moves the switch focus and leaves the value
                // alone.
                app.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
                Assert.Equal("等倍", app.Config.GetCurrentDataByItemName("MojiPanelScale"));
                // 前の値 from 等倍 wraps back to 2倍, so this item cycles between just these two
                // choices.
                app.Click("前の値");
                Assert.Equal("2倍", app.Config.GetCurrentDataByItemName("MojiPanelScale"));
            }
        }

        [Fact]
        public void ReadsTheSampleWithTheChosenVoiceUntilTheScreenIsLeft()
        {
            using (App app = new App())
            {
                app.Click("読上げ\n設定");
                app.Click("読上げ\n速度");
                app.Click("次の値");   // 普通 (5) to 速い (7)
                app.Click("試聴");
                // The line must end with the sample text after the text=0: prefix exactly as
                // logged.
                Assert.Contains(App.Lines(app.User32Log), l => l.EndsWith("text=0:" + app.Config.ReadoutSampleText));
                // 試聴 writes the chosen speed into the sound file, so the file holds 7 while the
                // screen is open.
                Assert.Contains("Speed=7", IniLines);
                app.Click("戻る");
                // Leaving the screen puts the file's speed back to 5, while the singleton keeps
                // 速い.
                Assert.Contains("Speed=5", IniLines);
                Assert.Equal("速い", app.Config.GetCurrentDataByItemName("ReadSpeedType"));
            }
        }

        [Fact]
        public void ReloadDiscardsTheChangesOnlyAfterYes()
        {
            using (App app = new App())
            {
                app.Click("基本設定");
                // With no item picked, 次の値 changes the first row, the font size, from 14 to 16.
                app.Click("次の値");
                app.Click("戻る");
                // No to the reload question must keep the change; the later Yes rereads the file
                // and clears it.
                app.Answer(false);
                app.Click("再読込");
                Assert.Equal("16", app.Config.GetCurrentDataByItemName("FontSize"));
                app.Answer(true);
                app.Click("再読込");
                // Both clicks raised the same question box, answered No and then Yes.
                Assert.Equal(2, app.Boxes.Count(b => b.Contains("再度設定を読み込みます")));
                Assert.Equal("14", app.Config.GetCurrentDataByItemName("FontSize"));
                Assert.Equal("14 ポイント", app.Column(2)[0]);
                Assert.False(app.Config.CheckAllModifyFlag());
            }
        }

        [Fact]
        public void CallShowsTheCallBoxWhileTheAlertSounds()
        {
            using (App app = new App())
            {
                // The queued Yes closes the call box; Boxes must then hold its text alone, so no
                // other box came up.
                app.Answer(true);
                app.Click("呼出");
                Assert.Equal(new[] { "ただいま呼び出し中です。" }, app.Boxes);
                string[] lines = App.Lines(app.User32Log);
                int start = Array.FindIndex(lines, l => l.Contains(" wParam=4 lParam=0"));   // RequestStartAlert
                int stop = Array.FindIndex(lines, l => l.Contains(" wParam=5 "));              // RequestStopAlert
                // Both messages must be logged, the start one before the stop one.
                Assert.True(start >= 0 && stop > start);
            }
        }

        [Fact]
        public void CloseWithChangesSavesOnYesAndStartsComeBack()
        {
            using (App app = new App())
            {
                app.Click("読上げ\n設定");
                app.Click("次の値");   // 読上げ: すべて読上げる to 入力文字のみ, two keys
                app.Click("読上げ\n音量");
                app.Click("前の値");   // 大きい (7) to 普通 (5)
                app.Click("戻る");
                app.Answer(true);
                app.Click("終了");
                Assert.True(app.Form.IsDisposed);
                Assert.Contains("設定された内容を反映しますか？", app.Boxes.Single());
                Assert.Contains("Readout=false", IniLines);
                Assert.Contains("ReadInputChar=true", IniLines);
                Assert.Contains("Volume=5", IniLines);
                // Started polls the host log for up to about ten seconds.
                Assert.True(app.Started("DENCOMEBACK.exe"));
                Assert.Contains(App.Lines(app.User32Log), l => l.Contains(" wParam=38 "));   // RequestSystemEnd
            }
        }

        [Fact]
        public void CloseWithChangesAsksToExitOnNoAndSavesNothing()
        {
            using (App app = new App())
            {
                app.Click("基本設定");
                app.Click("次の値");
                app.Click("戻る");
                // No to the save question and No to the exit question keep the form open.
                app.Answer(false, false);
                app.Click("終了");
                Assert.False(app.Form.IsDisposed);
                Assert.Equal("設定を終了しますか?", app.Boxes[1]);
                // The second 終了 asks both again; No to saving and Yes to exit gives four boxes in
                // all.
                app.Answer(false, true);
                app.Click("終了");
                Assert.True(app.Form.IsDisposed);
                Assert.Equal(4, app.Boxes.Count);
                // Declining the save leaves the system file's font size at the shipped 14.
                Assert.Equal("<FontSize>ＭＳ ゴシック,14</FontSize>", SystemFontSize);
                // This returns false only after the full wait, so the test takes about ten
                // seconds.
                Assert.False(app.Started("DENCOMEBACK.exe"));
            }
        }

        [Fact]
        public void CloseWithoutChangesOnlyAsksToExit()
        {
            using (App app = new App())
            {
                // Without changes only the exit question comes, once per click.
                app.Answer(false);
                app.Click("終了");
                Assert.False(app.Form.IsDisposed);
                app.Answer(true);
                app.Click("終了");
                Assert.True(app.Form.IsDisposed);
                Assert.Equal(new[] { "設定を終了しますか?", "設定を終了しますか?" }, app.Boxes);
            }
        }

        [Fact]
        public void HelperSettingsButtonStartsDencfgspWithDen()
        {
            using (App app = new App())
            {
                // The helper-settings button raises a plain Windows Forms box, which the timer
                // answers Yes.
                app.AnswerPlainBox(DialogResult.Yes);
                ((Button)App.Field(app.Upper, "btnCfgSP")).PerformClick();
                Assert.True(app.Started("DENCFGSP.EXE den"));
                Assert.True(app.Form.flag_supportset);
                Assert.Contains(App.Lines(app.User32Log), l => l.Contains(" wParam=38 "));   // RequestSystemEnd
            }
        }

        [Fact]
        public void WithGazeInputInAnyCaseTheHelperSettingsAskForCtrlAndDoNotStart()
        {
            string system = Path.Combine(Installed.Xml, "DENNOSIN.XML");
            // Only the gaze-input flag changes, written as True with a capital, so the flag is
            // read regardless of letter case.
            using (App app = new App(() => File.WriteAllText(system, File.ReadAllText(system).Replace("<UseGazeInputDevice>false<", "<UseGazeInputDevice>True<"))))
            {
                // The box is answered OK; it must be the only box, and flag_supportset must stay
                // false.
                app.AnswerPlainBox(DialogResult.OK);
                ((Button)App.Field(app.Upper, "btnCfgSP")).PerformClick();
                Assert.Single(app.Boxes);
                Assert.False(app.Form.flag_supportset);
            }
        }

        [Fact]
        public void BrokenOrMissingSettingsFileIsRestoredFromTheBackupElseTheDefaultCopy()
        {
            string file = Path.Combine(Installed.Xml, "DENCFGEU.XML");
            string backup = Path.Combine(Installed.Xml, "bakDENCFGEU.XML");
            try
            {
                // The backup differs from the shipped file only in its sample text, so that text
                // shows which file was read.
                File.WriteAllText(backup, File.ReadAllText(Path.Combine(Installed.Data, "XML", "DENCFGEU.XML"))
                    .Replace("これは読上げのサンプル文です。", "backup"));
                // A truncated element makes DENCFGEU.XML fail to parse.
                File.WriteAllText(file, "<ApplicationSetting><broken");
                // The constructor is non-public; Activator with true builds a fresh instance that
                // reads the files again, leaving the shared singleton untouched.
                ConfigInfo restored = (ConfigInfo)Activator.CreateInstance(typeof(ConfigInfo), true);
                Assert.Equal("こんにちは。backup", restored.ReadoutSampleText);
                Assert.Equal("14", restored.GetCurrentDataByItemName("FontSize"));

                // A missing file is restored from the backup as well.
                File.Delete(file);
                restored = (ConfigInfo)Activator.CreateInstance(typeof(ConfigInfo), true);
                Assert.Equal("こんにちは。backup", restored.ReadoutSampleText);

                // With no backup, the broken file is replaced by the program folder's default
                // copy, compared here as text.
                File.Delete(backup);
                File.WriteAllText(file, "<ApplicationSetting><broken");
                restored = (ConfigInfo)Activator.CreateInstance(typeof(ConfigInfo), true);
                Assert.Equal("こんにちは。これは読上げのサンプル文です。", restored.ReadoutSampleText);
                Assert.Equal(File.ReadAllText(Path.Combine(Installed.Exe, "DEFAULT", "_DENCFGEU.XML")), File.ReadAllText(file));
            }
            finally
            {
                // Puts back the shipped files, so no broken or default copy reaches later tests.
                Installed.Reinstall();
            }
        }
    }
}
