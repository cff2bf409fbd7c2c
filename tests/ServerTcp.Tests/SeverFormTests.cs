using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ServerTcp.Tests
{
    // 像用户一样操作显示出来的 SeverForm：按名字找控件、点击按钮、往框里写字
    public class SeverFormTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own port and a listener left
        /// by another test cannot clash.
        /// </summary>
        static int nextPort = 18080;
        readonly int port = nextPort++;
        /// <summary>
        /// Null when the host has no IPv4 address.
        /// </summary>
        readonly IPAddress address = Array.Find(Dns.GetHostAddresses(Dns.GetHostName()), a => a.AddressFamily == AddressFamily.InterNetwork);     //与窗体监听的地址相同
        readonly SeverForm form = new SeverForm();

        public SeverFormTests()
        {
            // Shown so the form has a window handle, which the worker's Invoke needs.
            form.Show();
            Ctl<TextBox>("PortTextBox").Text = port.ToString();
        }

        public void Dispose()
        {
            // Lets pending Invoke calls from the worker run, then stops listening to free the
            // port; Message closes the box Stop shows when nothing was started.
            Pump(() => false, 300);
            Message("StopListenButton");
            form.Dispose();
        }

        T Ctl<T>(string name) where T : Control
        {
            // Looks up direct children only, so these controls must sit right on the form.
            return (T)form.Controls[name];
        }

        // 像窗体自己的消息循环一样处理消息，直到 done 成立或超时
        static bool Pump(Func<bool> done, int ms = 5000)
        {
            // The test thread is the form's UI thread and the worker's Invoke waits for it, so
            // waiting here must pump, not just sleep.
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); !done(); Thread.Sleep(10))
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
            }
            return true;
        }

        // 点击按钮；其间弹出的窗体（消息框、字体或颜色对话框）交给 answer 处理
        void Click(string button, Action<Form> answer)
        {
            // The click runs synchronously and a popup runs its own modal loop, which still fires
            // this timer; answering the popup lets PerformClick return. With no popup the timer
            // stops when disposed.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The newest open form other than the one under test.
                    Form popup = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != form);
                    if (popup != null)
                    {
                        timer.Stop();
                        answer(popup);
                    }
                };
                timer.Start();
                Ctl<Button>(button).PerformClick();
            }
        }

        // 点击按钮，返回其间消息框的文字（没有消息框则为 null）并关闭它
        string Message(string button)
        {
            string text = null;
            Click(button, box =>
            {
                // Reads a private field of the message box form, so this depends on the WinForms
                // implementation in use.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            });
            return text;
        }

        // 框里的各行，不计空行
        static string Lines(RichTextBox box)
        {
            // Empty lines are dropped so "\r\n" versus "\n" and blank separators don't matter.
            return string.Join("\n", box.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        static Control[] All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
        }

        static void Ok(Form dialog)
        {
            // Relies on the dialog's button text being "OK".
            All(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
        }

        static string Rtf(string text)
        {
            // One top-level group, the unit Accept splits messages by.
            return @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 " + text + @"\par}";
        }

        static void Send(TcpClient client, string rtf)
        {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(rtf);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        // 开始监听并连上一个客户端，等到主机状态显示连接
        TcpClient Connect()
        {
            Message("StartListenButton");
            var client = new TcpClient();
            client.Connect(address, port);
            // Makes Receive fail instead of hanging when nothing is sent.
            client.ReceiveTimeout = 5000;
            Assert.True(Pump(() => Ctl<RichTextBox>("HostStateRichTextBox").Text.Contains("与客户端建立连接")));
            return client;
        }

        static string Receive(TcpClient client)
        {
            byte[] buffer = new byte[4096];
            // A single read, so the whole message is expected to have arrived together.
            return System.Text.Encoding.ASCII.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length));
        }

        [Fact]
        public void StartListening_AcceptsConnections_AndRefusesSecondStartOrBadPort()
        {
            TextBox portBox = Ctl<TextBox>("PortTextBox");
            RichTextBox state = Ctl<RichTextBox>("HostStateRichTextBox");
            portBox.Text = "abc";
            Assert.EndsWith("1", Message("StartListenButton"));
            Assert.DoesNotContain("主机开始监听", state.Text);

            portBox.Text = port.ToString();
            Assert.Null(Message("StartListenButton"));
            Assert.Contains("主机开始监听...", state.Text);
            using (var client = new TcpClient())
            {
                client.Connect(address, port);
            }
            Assert.Equal("监听已经开始，无需重新监听！", Message("StartListenButton"));
        }

        [Fact]
        public void Sending_GoesToTheClientAndShows_AndRefusesAnEmptyBoxOrNoClient()
        {
            RichTextBox send = Ctl<RichTextBox>("SendRichTextBox");
            RichTextBox shown = Ctl<RichTextBox>("CommunicateMessgeRichTextBox");
            send.Text = "nobody here";
            // No client yet, so handler is null and the send handler's message ends in "4".
            Assert.EndsWith("4", Message("SendButton"));

            using (TcpClient client = Connect())
            {
                foreach (string text in new[] { "hello client", "second message" })
                {
                    send.Text = text;
                    Assert.Null(Message("SendButton"));
                    string rtf = Receive(client);
                    Assert.StartsWith(@"{\rtf1", rtf);
                    Assert.Contains(text, rtf);
                    Assert.Contains(text, shown.Text);
                    Assert.Equal("", send.Text);
                }
                Assert.EndsWith("hello client\nsecond message", Lines(shown));     //自己发的消息接在后面，不覆盖以前的
                shown.Clear();
                Assert.Equal("发送消息不能为空!", Message("SendButton"));
                Pump(() => false, 300);
                // Nothing may reach the client after an empty send is refused.
                Assert.Equal(0, client.Available);
                Assert.Equal("", shown.Text);
            }
        }

        [Fact]
        public void Receiving_ShowsEachMessageOfEachClient_AfterTheOnesBefore()
        {
            RichTextBox shown = Ctl<RichTextBox>("CommunicateMessgeRichTextBox");
            string longText = "long " + new string('x', 1500) + " end";      //比1024字节的缓冲区长
            using (TcpClient client = Connect())
            {
                Send(client, Rtf("hello from client one"));
                Assert.True(Pump(() => shown.Text.Contains("hello from client one")));
                Send(client, Rtf("second"));
                Assert.True(Pump(() => Lines(shown).EndsWith("hello from client one\nsecond")), shown.Text);
                string rtf = Rtf(longText);
                // The first 28 characters end at depth 3 with the backslash of "\f0" still
                // pending.
                Send(client, rtf.Substring(0, 28));                           //一条消息分两次到达，断在控制字中间
                Pump(() => false, 300);
                // The trailing "\r\n" lies outside any group and must be ignored.
                Send(client, rtf.Substring(28) + Rtf("third") + "\r\n");      //后半条与下一条一起到达
                Assert.True(Pump(() => Lines(shown).EndsWith("second\n" + longText + "\nthird")), shown.Text);
            }
            using (var client = new TcpClient())
            {
                // Accepted only because the first client closed when its using block ended.
                client.Connect(address, port);
                Send(client, Rtf("client two"));
                Assert.True(Pump(() => Lines(shown).EndsWith("third\nclient two")), shown.Text);
            }
        }

        [Fact]
        public void StopListening_RefusesConnections_AndNeedsAStart()
        {
            Assert.Equal("监听还未开始，无法停止！", Message("StopListenButton"));
            Message("StartListenButton");
            Assert.Null(Message("StopListenButton"));
            Assert.Contains("停止监听。", Ctl<RichTextBox>("HostStateRichTextBox").Text);
            // After Stop nothing listens on the port, so the connection is refused.
            Assert.Throws<SocketException>(() => new TcpClient().Connect(address, port));
        }

        [Fact]
        public void FontAndColour_OfTheSelectedText_RideInTheSentRtf()
        {
            RichTextBox send = Ctl<RichTextBox>("SendRichTextBox");
            send.Text = "hello";
            send.SelectAll();
            Click("font_btn", dialog =>
            {
                All(dialog).OfType<ListBox>().First(l => l.Items.Contains("Bold")).SelectedItem = "Bold";
                Ok(dialog);
            });
            Click("color_btn", dialog =>
            {
                Control red = All(dialog).First(c => c.GetType().Name == "SmallColorControl"
                    && ((Color)c.GetType().GetProperty("InternalColor").GetValue(c)).ToArgb() == Color.Red.ToArgb());
                // Calls the swatch's protected OnClick by reflection, as a mouse click would.
                red.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(red, new object[] { EventArgs.Empty });
                Ok(dialog);
            });
            using (TcpClient client = Connect())
            {
                Message("SendButton");
                string rtf = Receive(client);
                Assert.Contains(@"\red255\green0\blue0", rtf);
                Assert.Contains(@"\b hello", rtf);
            }
        }

        [Fact]
        public void ClosingTheWindowWhileListening_EndsTheListeningThread()
        {
            SeverForm started = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                started = Application.OpenForms.OfType<SeverForm>().Last();
                // port + 1000 keeps clear of the ports the other tests use.
                started.Controls["PortTextBox"].Text = (port + 1000).ToString();
                ((Button)started.Controls["StartListenButton"]).PerformClick();
                // Closing ends Application.Run, so Main goes on to call the form's Dispose.
                started.Close();
            };
            timer.Start();
            // Main's Application.Run gives the timer its message loop.
            typeof(SeverForm).Assembly.EntryPoint.Invoke(null, null);      //程序的 Main
            timer.Dispose();
            var thread = (Thread)typeof(SeverForm).GetField("thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(started);
            // Join returns true only once the thread has ended.
            Assert.True(thread.Join(2000), "the listening thread keeps the program running");
        }
    }
}
