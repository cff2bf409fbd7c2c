/*
 * A TCP chat server window: the start button binds a TcpListener to this host's address and port,
 * then runs Accept on a background thread. Accept takes one client at a time into the shared
 * handler socket, reassembles RTF messages from the byte stream by counting braces, and inserts
 * each into the conversation box through Invoke. The send button writes the input box's RTF bytes
 * to that same handler, so a client must have connected first. Stop aborts the thread, closes
 * handler and stops the listener, which lets listening start again.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ServerTcp
{
    public partial class SeverForm : Form
    {
        /// <summary>
        /// Size of one read; a longer RTF message arrives over several reads and is put back
        /// together in Accept.
        /// </summary>
        private const int BufferSize = 1024;    //缓冲区大小
        private int port;                       //端口号
        private TcpListener Listener;           //监听者
        /// <summary>
        /// Written by the Accept thread and read by the send and stop buttons on the UI thread;
        /// each new connection replaces it, so it holds only the latest client.
        /// </summary>
        private Socket handler;                 //用于处理并共享Socket,此Socket用于正常通信
        private Button StopListenButton;
        private Button SendButton;
        private Label label1;
        private Button StartListenButton;
        private TextBox PortTextBox;
        private RichTextBox HostStateRichTextBox;
        private Label label2;
        private RichTextBox CommunicateMessgeRichTextBox;
        private Label label3;
        private RichTextBox SendRichTextBox;

        private Button font_btn;
        private FontDialog fontDialog1;
        private Button color_btn;
        private ColorDialog colorDialog1;
        private SaveFileDialog dlgSaveFile;
        private Label serverStatus;

        /// <summary>
        /// Runs Accept; set back to null by stop so a later start can create a new one.
        /// </summary>
        private Thread thread = null;           //创建线程
        public SeverForm()
        {
            InitializeComponent();
        }

        //转换成RTF字符串
        public static string RTF(RichTextBox richtextbox)
        {
            string sRTF = string.Empty;
            using (MemoryStream ms = new MemoryStream()) //创建内存流对象
            {
                richtextbox.SaveFile(ms, RichTextBoxStreamType.RichText); //保存流
                // Without rewinding, ReadToEnd would start where SaveFile stopped writing and
                // return an empty string.
                ms.Seek(0, SeekOrigin.Begin); //流的开头处设置Position，当前位置
                StreamReader sr = new StreamReader(ms);//创建读取流对象
                sRTF = sr.ReadToEnd();//读到结尾
            }
            return sRTF;//返回RTF字符串
        }

        /// <summary>
        /// 将RTF字符串加载到控件中
        /// </summary>
        /// <param name="richtextbox">内容显示控件</param>
        /// <param name="rtf">RTF字符串</param>
        public static void LoadFromRTF(RichTextBox richtextbox, string rtf)
        {
            //流为空的处理
            if (string.IsNullOrEmpty(rtf))
            {
                // An empty string is rejected here as well as null.
                throw new ArgumentNullException();
            }

            //创建内存流
            using (MemoryStream memoryStream = new MemoryStream())
            {
                //创建写入流
                using (StreamWriter streamWriter = new StreamWriter(memoryStream))
                {
                    streamWriter.Write(rtf);//利用写入流写入rtf
                    // StreamWriter buffers its output, so without Flush the memory stream could
                    // still be empty when LoadFile reads it.
                    streamWriter.Flush();

                    memoryStream.Seek(0, SeekOrigin.Begin);//内存流流转到开始
                    // LoadFile replaces the whole content of the control rather than appending.
                    richtextbox.LoadFile(memoryStream, RichTextBoxStreamType.RichText);//输出
                }
            }
        }

        //本机名的第一个IPv4地址，没有则取第一个地址；只监听IPv6地址时IPv4客户端连不上
        private static IPAddress LocalAddress()
        {
            IPAddress[] addresses = System.Net.Dns.GetHostAddresses(Dns.GetHostName());
            // If the host has no IPv4 address the first address of any family is used; an empty
            // address list makes addresses[0] throw IndexOutOfRangeException.
            return Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
        }

        #region tcp
        //开始监听按钮
        private void StartListenButton_Click(object sender, EventArgs e)
        {
            //要处理临时关闭监听的情况，就不能用handler是否为空来判断，而要用新的Listener来判断
            if (Listener != null)
            {
                // Listener stays non-null from a successful start until stop clears it, so a
                // second start is refused.
                MessageBox.Show("监听已经开始，无需重新监听！");
                return;
            }
            else
            {
                try
                {
                    IPAddress localAddress = LocalAddress();
                    // A non-numeric port throws FormatException, and a port outside 0 to 65535
                    // makes the TcpListener constructor throw; both end up in the catch below.
                    port = int.Parse(this.PortTextBox.Text.Trim());
                    Listener = new TcpListener(localAddress, port);     //创建监听者，指定服务器端的IP和端口
                    Listener.Start();
                    HostStateRichTextBox.AppendText("主机开始监听...\r\n");
                    // AcceptSocket and Read block, so they run on their own thread to keep the
                    // window responsive.
                    thread = new Thread(Accept);                        //创建线程调用Accept方法
                    thread.Start();
                }
                catch (Exception err)
                {
                    // The appended digit tells which handler failed: 1 start, 2 receive, 3 stop, 4
                    // send.
                    MessageBox.Show(err.Message + "1");                       //捕获异常
                }
                // This sits outside the try, so the host name and address are shown even when
                // starting failed.
                IPAddress localAddress2 = LocalAddress();        //与监听的地址相同
                CommunicateMessgeRichTextBox.AppendText(Dns.GetHostName() + "\n"
                    + string.Format("服务器IP：{0}\n", localAddress2));
            }
        }

        //启动监听服务器，判断是否有客户机请求，有则接受，并读取数据显示
        private void Accept()
        {
            //循环监听是否有客户连接
            while (true)
            {
                // Blocks until a client connects, and only returns to accept another once the
                // reading loop below has ended for the current client.
                handler = Listener.AcceptSocket();          //接受与套接字连接，并创建Socket
                if (handler.Connected)
                {
                    Control.CheckForIllegalCrossThreadCalls = false;
                    // Invoke waits until the UI thread has run the delegate, so the log line is
                    // written before reading starts.
                    this.Invoke((MethodInvoker)delegate
                    {
                        this.HostStateRichTextBox.AppendText("与客户端建立连接\r\n");
                    });
                    try
                    {
                        byte[] getBytes = new byte[BufferSize];
                        string judge = null;                    //用于判断请求是否为null，即是否为连接
                        int recLenth = 0;                       //接收到数据的长度
                        NetworkStream netStrem = new NetworkStream(handler);        //创建套接字的网络流
                        // Keeps the bytes of a message that is not yet complete across reads;
                        // depth and escaped below carry over between reads for the same reason.
                        MemoryStream recStream = new MemoryStream();    //一条RTF消息可能分几次收到，也可能与下一条一起收到，先攒在这里
                        int depth = 0;                          //RTF大括号的层数，回到0时一条消息收完
                        bool escaped = false;                   //上一个字节是反斜杠，这个字节不算大括号
                        while (true)
                        {
                            judge = handler.RemoteEndPoint.ToString() + "\r\n";     //用ip标识信息头,是说话信息的头部一般是ip
                            // Read blocks until data arrives and returns 0 once the client closes
                            // its side.
                            recLenth = netStrem.Read(getBytes, 0, getBytes.Length);     //接收客户端发送的问候，读入到数组中
                            if (recLenth == 0)
                            {
                                break;                          //客户端已断开连接
                            }
                            for (int i = 0; i < recLenth; i++)  //只用本次读到的recLenth个字节
                            {
                                // Outside a message, bytes are dropped until an opening brace
                                // begins the next one.
                                if (depth == 0 && getBytes[i] != '{')
                                {
                                    continue;                   //两条消息之间的字节不属于哪条消息
                                }
                                recStream.WriteByte(getBytes[i]);
                                // A byte that follows a backslash is taken literally, so an
                                // escaped brace in the text leaves depth unchanged, and a double
                                // backslash leaves escaped false afterwards. For example, the
                                // bytes of {\rtf1 a\}b} reach depth 1 at the first brace, skip the
                                // escaped brace, and return to 0 at the last brace, which
                                // completes the message.
                                if (escaped)
                                {
                                    escaped = false;
                                }
                                else if (getBytes[i] == '\\')
                                {
                                    escaped = true;
                                }
                                else if (getBytes[i] == '{')
                                {
                                    depth++;
                                }
                                else if (getBytes[i] == '}' && --depth == 0)
                                {
                                    // Decodes with the platform's default encoding; the reset on
                                    // the next line means any bytes still left in this read start
                                    // the next message.
                                    string rtf = System.Text.Encoding.Default.GetString(recStream.ToArray());
                                    recStream = new MemoryStream();
                                    this.Invoke((MethodInvoker)delegate     //在窗体自己的线程上更新控件
                                    {
                                        // An empty selection at the end makes SelectedRtf insert
                                        // the message after the existing text instead of replacing
                                        // any of it.
                                        CommunicateMessgeRichTextBox.Select(CommunicateMessgeRichTextBox.TextLength, 0);   //接在已有的通话信息后面
                                        CommunicateMessgeRichTextBox.SelectedRtf = rtf;
                                        this.CommunicateMessgeRichTextBox.AppendText("\r\n");
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // Any error while reading ends the session with this client, and the outer
                        // loop goes back to waiting for a new connection.
                        MessageBox.Show(err.Message + "2");
                    }
                }
            }
        }

        //主机停止监听按钮
        private void StopListenButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (thread != null)
                {
                    // The thread is stopped before the sockets are closed, and the listener last.
                    thread.Abort();     //发送请求，使当前线程停止
                    thread = null;      //准备结束
                }
                if (handler != null)
                {
                    handler.Close();    //关闭与客户端通信的Socket
                    handler = null;
                }
                if (Listener != null)
                {
                    Listener.Stop();
                    Listener = null;
                    this.HostStateRichTextBox.AppendText("停止监听。\r\n");
                }
                else
                {
                    // Reached only when Listener is null; thread and handler have already been
                    // cleared above if they were set.
                    MessageBox.Show("监听还未开始，无法停止！");
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message + "3");
            }
        }

        //发送信息按钮
        private void SendButton_Click(object sender, EventArgs e)
        {
            try
            {
                string sInputText = RTF(SendRichTextBox);   //把字符流给sInputText(这里有控件控制的字符串格式)
                // The RTF of an empty box still has its header, so emptiness is judged by the
                // plain text.
                if (SendRichTextBox.Text.Equals(""))     //空框的RTF仍有文件头，要看框里的文字
                {
                    MessageBox.Show("发送消息不能为空!");
                    return;
                }
                //发送消息文本框的消息自动显示到自己的消息文本框
                CommunicateMessgeRichTextBox.Select(CommunicateMessgeRichTextBox.TextLength, 0);   //接在已有的通话信息后面
                // The sender's own message is echoed before sending, so it appears locally even if
                // the send below fails.
                CommunicateMessgeRichTextBox.SelectedRtf = sInputText;
                CommunicateMessgeRichTextBox.AppendText("\r\n");

                // With no client connected, handler is null and the NetworkStream constructor
                // throws, which the catch below reports.
                NetworkStream netStrem = new NetworkStream(handler);
                MemoryStream sendStream = new MemoryStream();       //内存流

                //发消息
                SendRichTextBox.SaveFile(sendStream, RichTextBoxStreamType.RichText);
                Byte[] sendBytes = sendStream.ToArray();
                // The raw RTF bytes are sent with no length prefix; the receiver finds the end of
                // the message by counting braces.
                netStrem.Write(sendBytes, 0, sendBytes.Length);

                // Cleared only after the write has succeeded, so text that failed to send stays in
                // the box.
                SendRichTextBox.Clear();      //清空输入框 
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message + "4");
            }
        }
        #endregion

        /// <summary>
        /// This hides Component.Dispose instead of overriding it, so the thread is only aborted
        /// when this method is called through a SeverForm reference.
        /// </summary>
        public void Dispose()
        {
            if (thread != null)
            {
                thread.Abort();
            }
            base.Dispose();
        }

        /// <summary>
        /// Applies the chosen font to the input box's selection, or to the text typed next at the
        /// caret when nothing is selected.
        /// </summary>
        private void font_btn_Click(object sender, EventArgs e)
        {
            FontDialog dialog = new FontDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if (this.SendRichTextBox != null)
                    {
                        this.SendRichTextBox.SelectionFont = dialog.Font;
                    }
                }
                catch
                {
                    MessageBox.Show("need selected!");
                }
            }
        }

        /// <summary>
        /// Same as the font button, but it sets the color of the selection or of the text typed
        /// next.
        /// </summary>
        private void color_btn_Click(object sender, EventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    if (this.SendRichTextBox != null)
                    {
                        this.SendRichTextBox.SelectionColor = dialog.Color;
                    }
                }
                catch
                {
                    MessageBox.Show("need selected!");
                }
            }
        }
    }
}
