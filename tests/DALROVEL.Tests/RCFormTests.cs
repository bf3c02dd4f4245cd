using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DALROVEL;
using Xunit;

namespace DALROVEL.Tests
{
    /// <summary>
    /// Being in the "RC" collection gives every test the same RcEnvironment and keeps the tests
    /// from running in parallel, which they need because they all change the same files under Share
    /// and the process's current folder.
    /// </summary>
    [Collection("RC")]
    public class RCFormTests
    {
        private readonly RcEnvironment env;
        /// <summary>
        /// The settings file that Rc's edit callbacks change and that the form saves its last menu
        /// into.
        /// </summary>
        private static readonly string LocalFile = Path.Combine(RcEnvironment.Share, "XML", "DALROVEL.XML");

        public RCFormTests(RcEnvironment env)
        {
            this.env = env;
        }

        [Fact]
        public void OpensFullScreenOnTheInitialMenu()
        {
            using (Rc rc = new Rc(env))
            {
                // Full screen here means the form has the size of the screen that holds the origin
                // and sits at the origin.
                Assert.Equal(Screen.GetBounds(new System.Drawing.Point(0, 0)).Size, rc.Form.Size);
                Assert.Equal(new System.Drawing.Point(0, 0), rc.Form.Location);
                Assert.Equal("リモコン", rc.Menu);
                Assert.Equal("almevikButtonPanelMain", rc.Panel.Name);
                Assert.True(rc.Panel.Visible);
                Assert.Empty(rc.Dialogs.Texts);
            }
        }

        /// <summary>
        /// Each row gives the IsInitLastMenu mode, the stored InitialMenuCtrl, and the menu and
        /// panel expected. The last menu is reopened only for "latest" with a menu that exists;
        /// "static" or an unknown name falls back to リモコン on the main panel.
        /// </summary>
        [Theory]
        [InlineData("latest", "照明", "照明", "almevikButtonPanelRC")]
        [InlineData("static", "照明", "リモコン", "almevikButtonPanelMain")]
        [InlineData("latest", "無いメニュー", "リモコン", "almevikButtonPanelMain")]
        public void OpensOnTheLastMenuOnlyWhenLatestAndKnown(string mode, string last, string menu, string panel)
        {
            using (Rc rc = new Rc(env, d =>
            {
                Rc.SpecialSetting(d)["IsInitLastMenu"].InnerText = mode;
                Rc.SpecialSetting(d)["InitialMenuCtrl"].InnerText = last;
            }))
            {
                Assert.Equal(menu, rc.Menu);
                Assert.Equal(panel, rc.Panel.Name);
            }
        }

        [Fact]
        public void MoveMenuPreMenuAndTopMenuFollowTheHistory()
        {
            using (Rc rc = new Rc(env))
            {
                rc.Click("テレビ");
                Assert.Equal("テレビ", rc.Menu);
                Assert.Equal("almevikButtonPanelRC", rc.Panel.Name);
                rc.Click("照明");
                Assert.Equal("照明", rc.Menu);
                rc.Click("前の画面");
                Assert.Equal("テレビ", rc.Menu);
                rc.Click("トップ");
                Assert.Equal("リモコン", rc.Menu);
                Assert.Equal("almevikButtonPanelMain", rc.Panel.Name);
                rc.Click("前の画面");   // the top menu pushed by FunctionTopMenu
                rc.Click("前の画面");   // the menu that opened テレビ
                Assert.Equal("リモコン", rc.Menu);
                Assert.Empty(rc.Dialogs.Texts);
                // The history is empty by now, so this press shows a message box and leaves the
                // menu as it is; the test pumps until Dialogs has seen the box.
                rc.Click("前の画面");
                Assert.True(Rc.Pump(() => rc.Dialogs.Texts.Count > 0, 4000));
                Assert.Equal(new[] { "これ以上前の画面はありません。" }, rc.Dialogs.Texts);
                Assert.Equal("リモコン", rc.Menu);
            }
        }

        [Fact]
        public void RcCommandSendsTheDeviceFunction()
        {
            using (Rc rc = new Rc(env))
            {
                Assert.True(rc.Form.InitialRemote());   // the controller answers that it is initialised already
                rc.Click("テレビ");
                rc.Click("電源");
                rc.Click("照明");
                rc.Click("消灯");
                Assert.Equal(new[] { "RunCommand 101 Generic TV100 Power", "RunCommand 202 Generic LT200 Off" }, rc.Sent());
                Assert.Empty(rc.Dialogs.Texts);
            }
        }

        /// <summary>
        /// The rows give a maker that is not registered, too few fields and one field too many. A
        /// "|" in a message stands for the line break that the test puts back with
        /// Environment.NewLine.
        /// </summary>
        [Theory]
        [InlineData("RC:Other:TV100:Power", "選択されたリモコンは登録されていません。")]
        [InlineData("RC:Generic:TV100", "リモコン登録が不正です。")]
        [InlineData("RC:Generic:TV100:Power:fast", "リモコンデータの指定が不正です。|設定を確認してください。")]
        public void BadCommandShowsItsMessageAndSendsNothing(string command, string message)
        {
            // Puts a button 試験 on the テレビ menu that carries only the bad command.
            using (Rc rc = new Rc(env, d => Rc.AddButton(d, "テレビ", "試験", command)))
            {
                rc.Click("テレビ");
                rc.Click("試験");
                Assert.True(Rc.Pump(() => rc.Dialogs.Texts.Count > 0, 4000));
                Assert.Equal(new[] { message.Replace("|", System.Environment.NewLine) }, rc.Dialogs.Texts);
                Assert.Empty(rc.Sent());
            }
        }

        [Fact]
        public void RepeatStartsAtTheNextScanStepAndResendsAtTheButtonsIntervalUntilDecide()
        {
            using (Rc rc = new Rc(env))
            {
                rc.Click("照明");
                rc.Click("点灯");           // another RC command first
                rc.Decide("明るく");        // RC:Generic:LT200:Brighter:500, Repeat
                // Two lines so far: the 点灯 command and the first 明るく send made by the decide.
                Assert.Equal(2, rc.Sent().Length);
                for (int i = 0; i < 12; i++)   // the system program's scan steps
                {
                    rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
                    Rc.Wait(100);
                }
                int sent = rc.Sent().Length;
                // Twelve scan steps of about 100 ms each take about 1.2 s. At the button's 500 ms
                // interval that adds 2 to 4 resends to the first two lines, hence 4 to 6.
                Assert.InRange(sent, 4, 6);
                // The first line is the 点灯 command; every later line must be the repeated Brighter
                // command.
                Assert.All(rc.Sent().Skip(1), l => Assert.Equal("RunCommand 203 Generic LT200 Brighter", l));
                // The decide stops the repeat, and the scan after it must not start a new one: the
                // count stays the same over the next 1.2 s.
                rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
                rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
                Rc.Wait(1200);
                Assert.Equal(sent, rc.Sent().Length);
            }
        }

        [Fact]
        public void AnotherCommandStopsTheRepeat()
        {
            using (Rc rc = new Rc(env))
            {
                rc.Click("照明");
                rc.Decide("明るく");
                rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
                Rc.Wait(700);
                // A click on another RC command, made during a running repeat, ends it: after the
                // click no more lines appear and the last line is the On command.
                rc.Click("点灯");
                int sent = rc.Sent().Length;
                Rc.Wait(1200);
                Assert.Equal(sent, rc.Sent().Length);
                Assert.Equal("RunCommand 201 Generic LT200 On", rc.Sent().Last());
            }
        }

        [Fact]
        public void RepeatIntervalIsKeptAtLeast25ms()
        {
            // The button asks for a 10 ms interval together with Repeat, which the form must raise
            // to 25 ms.
            using (Rc rc = new Rc(env, d => Rc.AddButton(d, "照明", "速く", "RC:Generic:LT200:Brighter:10", "Repeat")))
            {
                rc.Click("照明");
                rc.Click("速く");
                rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
                Rc.Wait(1000);
                rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
                // In one second at 25 ms there are at most 1000 / 25 = 40 resends, plus 2 lines of
                // slack; at least 8 lines shows that it did repeat.
                Assert.InRange(rc.Sent().Length, 8, 1000 / 25 + 2);
            }
        }

        /// <summary>
        /// DefaultRepeatInterval is kept between 25 and 60000 ms: 5 becomes 25, 90000 becomes
        /// 60000, and 700 stays as it is.
        /// </summary>
        [Theory]
        [InlineData("5", 25)]
        [InlineData("90000", 60000)]
        [InlineData("700", 700)]
        public void DefaultRepeatIntervalIsClamped(string value, int interval)
        {
            // ConfigInfo reads DALROVEL.XML when it is constructed, so no form is needed; the file
            // is reinstalled first because earlier tests may have changed it.
            env.Install();
            XmlDocument d = new XmlDocument();
            d.Load(LocalFile);
            d.SelectSingleNode("ApplicationSetting/ApplicationProperties/DefaultRepeatInterval").InnerText = value;
            d.Save(LocalFile);
            Assert.Equal(interval, new ConfigInfo().DefaultRepeatInterval);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SysStartsTheSystemProgramAndHidesTheForm(bool afterSystemSettingChange)
        {
            using (Rc rc = new Rc(env))
            {
                if (afterSystemSettingChange)
                {
                    // the system program reports changed settings: they are read again from SystemSettingPath
                    rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifySystemSettingChanged);
                }
                // the start has started the system program once already
                Assert.True(Rc.Pump(() => File.Exists(env.HostLog), 15000));
                // After the log first appears, the test waits a second so that the count of starts
                // is stable before it clicks.
                Rc.Wait(1000);
                int started = File.ReadAllLines(env.HostLog).Length;
                rc.Click("システム");
                Assert.False(rc.Form.Visible);
                Assert.True(Rc.Pump(() => File.ReadAllLines(env.HostLog).Length == started + 1, 15000));
                Assert.Equal("DENSYSCTL.EXE", File.ReadAllLines(env.HostLog).Last().Trim());
            }
        }

        [Fact]
        public void CallShowsTheCallBox()
        {
            using (Rc rc = new Rc(env))
            {
                rc.Click("呼出");
                Assert.Equal(new[] { "ただいま呼び出し中です。" }, rc.Dialogs.Texts);
                Assert.True(rc.Form.Visible);
            }
        }

        [Fact]
        public void CloseAsksAndOnYesKeepsTheMenuForTheNextStart()
        {
            using (Rc rc = new Rc(env))
            {
                rc.Click("テレビ");
                // Answer 2 presses いいえ, which must leave the form open. Answer 1 then presses はい
                // and closes it after a second box.
                rc.Dialogs.Answer = 2;
                rc.Click("終了");
                Assert.Equal(new[] { "リモコンを終了して、ユーザー管理を開始します" }, rc.Dialogs.Texts);
                Assert.True(rc.Form.Visible);
                rc.Dialogs.Answer = 1;
                rc.Click("終了");
                Assert.Equal(2, rc.Dialogs.Texts.Count);
                Assert.True(rc.Form.IsDisposed || !rc.Form.Visible);
                // The form is disposed here because rc.Start below puts a new form into the same
                // Rc, whose Dispose then handles only that new form.
                rc.Form.Dispose();

                XmlDocument d = new XmlDocument();
                d.Load(LocalFile);
                Assert.Equal("テレビ", Rc.SpecialSetting(d)["InitialMenuCtrl"].InnerText);
                // A fresh start reads the saved InitialMenuCtrl and opens on テレビ again.
                rc.Start();
                Assert.Equal("テレビ", rc.Menu);
            }
        }

        [Fact]
        public void SystemCloseRequestClosesWithoutAskingAndKeepsTheMenu()
        {
            using (Rc rc = new Rc(env))
            {
                rc.Click("照明");
                // A close request from the system program shows no box, but it still saves the
                // current menu.
                rc.Host(ALMEVIKUtils.ALMEVIKGenericCommand.RequestApplicationClose);
                Assert.True(Rc.Pump(() => rc.Form.IsDisposed || !rc.Form.Visible, 3000));
                Assert.Empty(rc.Dialogs.Texts);
                XmlDocument d = new XmlDocument();
                d.Load(LocalFile);
                Assert.Equal("照明", Rc.SpecialSetting(d)["InitialMenuCtrl"].InnerText);
            }
        }

        /// <summary>
        /// Each row breaks a settings file and names where its good copy must come from: the backup
        /// in the data folder, or the default shipped in the program folder when Install has
        /// removed the backup.
        /// </summary>
        [Theory]
        [InlineData("XML/DALROVEL.XML", "XML/bakDALROVEL.XML", null)]
        [InlineData("XML/DALROVEL.XML", null, @"DEFAULT\_DALROVEL.XML")]
        [InlineData("DAT/TTRemoteControlData.xml", "DAT/TTRemoteControlData.bak", null)]
        [InlineData("DAT/TTRemoteControlData.xml", null, @"DEFAULT\TTRemoteControlData.def")]
        public void BrokenFileIsRestoredFromItsBackupElseTheDefault(string file, string backup, string shipped)
        {
            env.Install();
            string path = Path.Combine(RcEnvironment.Share, file);
            // The backslash name of the default is changed to slashes to reach the shipped file
            // itself.
            string source = backup != null ? Path.Combine(RcEnvironment.Share, backup) : Path.Combine(env.Exe, shipped.Replace('\\', '/'));
            if (backup != null)
            {
                // Putting a Marker element into the backup makes it differ from the installed
                // file, so equality below proves that the backup was the source.
                File.WriteAllText(source, File.ReadAllText(path).Replace("<ApplicationSetting>", "<ApplicationSetting><Marker/>")
                    .Replace("<TTRemoteControlData>", "<TTRemoteControlData><Marker/>"));
            }
            File.WriteAllText(path, "<ApplicationSetting><broken>");
            new ConfigInfo();
            Assert.Equal(File.ReadAllText(source), File.ReadAllText(path));
            // The restored file must also load as XML.
            new XmlDocument().Load(path);
        }

        [Fact]
        public void FailingRemoteControlStartShowsTheMessageOfItsErrorCode()
        {
            // RcManager.cnf in the program folder is made unreadable so that starting the remote
            // controller fails.
            string cnf = Path.Combine(env.Exe, "RcManager.cnf");
            string good = File.ReadAllText(cnf);
            File.WriteAllText(cnf, "<RemoteControlManager><Device>");
            try
            {
                using (Rc rc = new Rc(env))
                {
                    Assert.True(Rc.Pump(() => rc.Dialogs.Texts.Count > 0, 4000));
                    Assert.Equal(new[] { "リモコンの設定ファイルが壊れています。" }, rc.Dialogs.Texts);
                }
            }
            finally
            {
                // The program folder stays in use for all later tests, so the good file is written
                // back even when the test fails.
                File.WriteAllText(cnf, good);
            }
        }
    }
}
