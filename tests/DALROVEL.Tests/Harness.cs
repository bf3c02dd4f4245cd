using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DALROVEL;
using Xunit;

namespace DALROVEL.Tests
{
    /// <summary>
    /// The installed state that run.sh makes: the shipped files in the data folders and a program folder
    /// (DALMEZA/DEN/EXE under the working folder) with the host stand-in as the system program. The files
    /// of the data folders that the tests overwrite are put back afterwards; the system settings are left as found.
    /// </summary>
    public sealed class RcEnvironment : IDisposable
    {
        public static readonly string Share = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DALMEZA", "DEN");
        public static readonly string Shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public readonly string Root = Path.Combine(Path.GetTempPath(), "DALROVEL.Tests");
        public string Exe { get { return Path.Combine(Root, "DALMEZA", "DEN", "EXE"); } }
        public string RemoteLog { get { return Path.Combine(Root, "remote.log"); } }
        public string HostLog { get { return Path.Combine(Root, "host.log"); } }

        private static readonly string[] Kept = { "XML/DENNOSIN.XML", "XML/DALROVEL.XML", "XML/bakDALROVEL.XML", "DAT/TTRemoteControlData.xml", "DAT/TTRemoteControlData.bak" };
        private readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();
        private readonly string oldDirectory = Environment.CurrentDirectory;

        public RcEnvironment()
        {
            foreach (string f in Kept)
            {
                string p = Path.Combine(Share, f);
                saved[p] = File.Exists(p) ? File.ReadAllBytes(p) : null;
            }
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            Directory.CreateDirectory(Path.Combine(Exe, "DEFAULT"));
            foreach (string f in Directory.GetFiles(Path.Combine(Shipped, "EXE"), "*", SearchOption.AllDirectories))
            {
                File.Copy(f, Path.Combine(Exe, f.Substring(Path.Combine(Shipped, "EXE").Length + 1)));
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostProgram.exe"), Path.Combine(Exe, "DENSYSCTL.EXE"));
            // As run.sh does: the program folder is the relative path DALMEZA\DEN\EXE, reached through links named with backslashes.
            Link("DALMEZA/DEN/EXE", Path.Combine(Root, @"DALMEZA\DEN\EXE"));
            Link(".", Path.Combine(Exe, @"DALMEZA\DEN\EXE"));
            foreach (string f in Directory.GetFiles(Path.Combine(Exe, "DEFAULT")))
            {
                Link("DEFAULT/" + Path.GetFileName(f), Path.Combine(Exe, @"DEFAULT\" + Path.GetFileName(f)));
            }
            // the shipped system settings; the ones there before are put back afterwards
            Directory.CreateDirectory(Path.Combine(Share, "XML"));
            Directory.CreateDirectory(Path.Combine(Share, "DAT"));
            File.Copy(Path.Combine(Shipped, "XML/DENNOSIN.XML"), Path.Combine(Share, "XML/DENNOSIN.XML"), true);
            Environment.CurrentDirectory = Root;
            Environment.SetEnvironmentVariable("REMOTE_STUB_LOG", RemoteLog);
            Environment.SetEnvironmentVariable("HOST_STUB_LOG", HostLog);
        }

        private static void Link(string target, string name)
        {
            Process.Start(new ProcessStartInfo("ln", "-sfn '" + target + "' '" + name + "'") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>Installs the shipped files, without backups, and empties the stand-ins' logs.</summary>
        public void Install()
        {
            foreach (string f in new[] { "XML/DALROVEL.XML", "DAT/TTRemoteControlData.xml" })
            {
                File.Copy(Path.Combine(Shipped, f), Path.Combine(Share, f), true);
            }
            File.Delete(Path.Combine(Share, "XML/bakDALROVEL.XML"));
            File.Delete(Path.Combine(Share, "DAT/TTRemoteControlData.bak"));
            File.Delete(RemoteLog);
            File.Delete(HostLog);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            foreach (KeyValuePair<string, byte[]> k in saved)
            {
                if (k.Value == null)
                {
                    File.Delete(k.Key);
                }
                else
                {
                    File.WriteAllBytes(k.Key, k.Value);
                }
            }
        }
    }

    [CollectionDefinition("RC")]
    public class RcCollection : ICollectionFixture<RcEnvironment>
    {
    }

    /// <summary>Answers the program's message boxes while they are shown and keeps their texts.</summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        /// <summary>The button pressed: 1 (OK, はい, 中止) or 2 (いいえ); a box without buttons is closed.</summary>
        public int Answer = 1;
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> seen = new HashSet<Form>();

        public Dialogs()
        {
            timer.Tick += (s, e) =>
            {
                foreach (ALMEVIKMessageBox box in Application.OpenForms.OfType<ALMEVIKMessageBox>().ToList())
                {
                    if (!box.Visible || !seen.Add(box))
                    {
                        continue;
                    }
                    Texts.Add(box.Description);
                    ALMEVIKButton button = box.Controls.OfType<ALMEVIKButton>().FirstOrDefault(b => b.Name == "button" + Answer && b.Visible);
                    if (button != null)
                    {
                        button.Button.PerformClick();
                    }
                    else
                    {
                        box.Close();
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>RCForm started as Program.Main starts it, with its message boxes answered.</summary>
    public sealed class Rc : IDisposable
    {
        public readonly RcEnvironment Env;
        public readonly Dialogs Dialogs = new Dialogs();
        public RCForm Form;

        public Rc(RcEnvironment env, Action<XmlDocument> edit = null, bool install = true)
        {
            Env = env;
            if (install)
            {
                env.Install();
            }
            if (edit != null)
            {
                string path = Path.Combine(RcEnvironment.Share, "XML", "DALROVEL.XML");
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                edit(doc);
                doc.Save(path);
            }
            Start();
        }

        public void Start()
        {
            RCUtilities.Config = new ConfigInfo();
            Form = new RCForm();
            Form.Show();
            Pump(() => Get<bool>(Form, "isRemoteControllerInitialized") || Dialogs.Texts.Count > 0, 5000);
        }

        public static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                {
                    return (T)f.GetValue(o);
                }
            }
            throw new MissingFieldException(name);
        }

        /// <summary>Runs the message loop until cond holds or ms have passed.</summary>
        public static bool Pump(Func<bool> cond, int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                Application.DoEvents();
                if (cond()) return true;
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(5);
            }
        }

        public static void Wait(int ms)
        {
            Pump(() => false, ms);
        }

        /// <summary>The menu name shown above the panels.</summary>
        public string Menu { get { return Get<ALMEVIKStatic>(Form, "almevikStaticMenuDisplay").StaticText; } }

        public ALMEVIKButtonPanel Panel { get { return Get<ALMEVIKButtonPanel>(Form, "_currentButtonPanel"); } }

        /// <summary>Clicks the button with this text on the panel shown, as the mouse does: focus, then click.</summary>
        public void Click(string text)
        {
            ALMEVIKButton b = Panel.Controls.OfType<ALMEVIKButton>().First(x => x.Visible && x.Button.Text == text);
            b.Button.Select();
            b.Button.PerformClick();
            Application.DoEvents();
        }

        /// <summary>Delivers a message of the system program to the form's KEDAPControl.</summary>
        public void Host(ALMEVIKUtils.ALMEVIKGenericCommand command)
        {
            KEDAPControl ap = Get<KEDAPControl>(Form, "kedapControlMain");
            Message m = Message.Create(ap.Handle, ALMEVIKUtils.almevikGenericMessage, new IntPtr((int)command), IntPtr.Zero);
            typeof(KEDAPControl).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ap, new object[] { m });
            Application.DoEvents();
        }

        /// <summary>Scans with the switch, as the system program does, to the button with this text and decides it.</summary>
        public void Decide(string text)
        {
            for (int i = 0; i < 30 && Panel.GetReadoutText() != text; i++)
            {
                Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyScan);
            }
            Assert.Equal(text, Panel.GetReadoutText());
            Host(ALMEVIKUtils.ALMEVIKGenericCommand.NotifyDecide);
        }

        public string[] Sent()
        {
            return File.Exists(Env.RemoteLog) ? File.ReadAllLines(Env.RemoteLog) : new string[0];
        }

        public static XmlElement SpecialSetting(XmlDocument doc)
        {
            return (XmlElement)doc.SelectSingleNode("ApplicationSetting/Forms/Form[@Name='RCForm']/SpecialSetting");
        }

        /// <summary>Adds a button with these local commands to a menu of DALROVEL.XML.</summary>
        public static void AddButton(XmlDocument doc, string menu, string text, params string[] commands)
        {
            XmlElement item = doc.CreateElement("Item");
            item.InnerXml = "<Button><Settings><Properties><Text>" + text + "</Text></Properties></Settings></Button><Commands>"
                + string.Concat(commands.Select(c => "<LocalCommand>" + c + "</LocalCommand>")) + "</Commands>";
            doc.SelectSingleNode("ApplicationSetting/Menus/Menu[@Name='" + menu + "']").AppendChild(item);
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                // a repeat left running would resend into the disposed form
                typeof(RCForm).GetMethod("ChangeRepeatStatus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { false });
                Form.Dispose();
            }
            Dialogs.Dispose();
            Application.DoEvents();
        }
    }
}
