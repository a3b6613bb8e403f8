/*
 * Drives a serial-port session with a card reader. The user opens a port and sends either a fixed
 * four-byte query or a 26-byte save frame built from the form's selections, and the DataReceived
 * handler parses the reader's replies back into those same controls. The serialPort field is
 * created on each open and shared by every send and by the receive handler, so Get Config and Save
 * Config stay disabled until a port has opened. Received data arrives on a worker thread, so every
 * control update and log line goes through BeginInvoke, which does not wait for the UI thread.
 * Switching language rebuilds two drop-down lists, so the current selections are stored in config
 * first and restored afterwards.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ReaderConfig
{
    public partial class Form1 : Form
    {
        private SerialPort serialPort;
        /// <summary>
        /// The bytes of a reply that has not yet arrived whole.
        /// </summary>
        private byte[] received;
        /// <summary>
        /// Indices 1 to 3 carry the format, order and suffix selections across a language switch;
        /// saveConfig writes them and getConfig reads them back.
        /// </summary>
        int[] config = new int[7];
        public Form1()
        {
            InitializeComponent();
            initUI();
        }

        private void initUI()
        {
            // Disabled so the log cannot be typed into; LogMsg still appends to it from code.
            logTxt.Enabled = false;

            // Ports are listed only once, at startup, so a port attached later does not appear in
            // the list.
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                m_cobComPort.Items.Add(port);
            }

            if (m_cobComPort.Items.Count > 0)
            {
                m_cobComPort.SelectedIndex = 0;
            }
            m_cobComBaudrate.Items.Add("9600");
            m_cobComBaudrate.Items.Add("19200");
            m_cobComBaudrate.Items.Add("38400");
            m_cobComBaudrate.Items.Add("57600");
            m_cobComBaudrate.Items.Add("115200");
            m_cobComBaudrate.SelectedIndex = 0;

            // Order matters: the item index plus one is the format code written to cmd[5] in
            // saveBtn_Click and read back from reply byte 7, so HEX_FULL is code 1.
            outFormatTxt.Items.Add("HEX_FULL");
            outFormatTxt.Items.Add("HEX_8H");
            outFormatTxt.Items.Add("HEX_10H");
            outFormatTxt.Items.Add("HEX_14H");
            outFormatTxt.Items.Add("2H4H8D");
            outFormatTxt.Items.Add("6H8D");
            outFormatTxt.Items.Add("6H10D");
            outFormatTxt.Items.Add("8H10D");
            outFormatTxt.Items.Add("10H14D");
            outFormatTxt.Items.Add("14H17D");
            outFormatTxt.Items.Add("14HxD_FULL");
            
            outFormatTxt.SelectedIndex = 0;

            // The item index is the order nibble value (0 or 1); these Chinese items are replaced
            // straight away by the switchEn call below.
            outOrderTxt.Items.Add("0:UID正向输出(正位元)");
            outOrderTxt.Items.Add("1:UID反向输出(正位元)");
            outOrderTxt.SelectedIndex = 0;

            outSuffixTxt.Items.Add("0:无后缀符");
            outSuffixTxt.Items.Add("1:加入Enter(CR)");
            outSuffixTxt.SelectedIndex = 0;

            // No port is open yet, so only Open is usable.
            setBtnEnable(false);

            // enRABtn is checked in the designer before its CheckedChanged handler is attached, so
            // the English texts are applied by this explicit call.
            switchEn();
        }

        private void openBtn_Click(object sender, EventArgs e)
        {
            // A fresh port is built on each open; only the name and baud rate are set, and every
            // other setting keeps the SerialPort default.
            serialPort = new SerialPort();
            received = new byte[0];
            serialPort.DataReceived += SerialPortOnDataReceived;

            try
            {
                // An empty port name, as when no port was listed, throws here and fails the open.
                serialPort.PortName = m_cobComPort.Text;
                serialPort.BaudRate = Convert.ToInt32(m_cobComBaudrate.Text);
                serialPort.Open();
                // The buttons flip only on success; after a failure Open stays enabled for another
                // attempt.
                setBtnEnable(true);
                if (enRABtn.Checked)
                {
                    LogMsg("Open Success");
                }
                else
                {
                    LogMsg("串口打开成功");
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                if (enRABtn.Checked)
                {
                    LogMsg("Open Fail");
                }
                else
                {
                    LogMsg("串口打开失败");
                }
            }
        }

        /// <summary>
        /// Runs on a SerialPort worker thread. A reply can arrive over several events, so its bytes
        /// are kept until the four header bytes have arrived, and for a reply whose byte 3 equals 1
        /// all 28 bytes of the configuration report: byte 6 packs order (high nibble) and suffix
        /// (low nibble), byte 7 is the one-based format code, and the last 20 bytes are a 10-byte
        /// prefix followed by a 10-byte suffix.
        /// </summary>
        private void SerialPortOnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int count = serialPort.BytesToRead;
            byte[] recvData = new byte[received.Length + count];
            received.CopyTo(recvData, 0);
            serialPort.Read(recvData, received.Length, count);
            if (recvData.Length < 4 || recvData[3] == 1 && recvData.Length < 28)
            {
                received = recvData;
                return;
            }
            received = new byte[0];
            string hexStr = StrUtil.ToHexStrFromByte(recvData);

            if (recvData[3] == 1)
            {
                // Example: byte 0x10 gives hl = {1, 0}, which selects reverse order and no suffix.
                int[] hl = StrUtil.SeparatingHighAndLowBits(recvData[6]);
                
                LogMsg(hexStr);
                // Control updates must run on the UI thread. BeginInvoke does not block this
                // worker thread, so Close on the UI thread never waits on a thread that waits for it.
                this.BeginInvoke((Action)(() =>
                {
                    // If either nibble falls outside its two-item list, every field is left
                    // unchanged, including the format and the prefix and suffix texts.
                    if (hl[0] < outOrderTxt.Items.Count && hl[1] < outSuffixTxt.Items.Count)
                    {
                        outOrderTxt.SelectedIndex = hl[0];
                        outSuffixTxt.SelectedIndex = hl[1];
                        // Format code 1 selects item 0 (HEX_FULL); code 0 yields index -1, which
                        // clears the selection.
                        outFormatTxt.SelectedIndex = recvData[7] - 1;

                        byte[] soh = new byte[10];
                        Array.Copy(recvData, recvData.Length - 20, soh, 0, 10);

                        byte[] eof = new byte[10];
                        Array.Copy(recvData, recvData.Length - 10, eof, 0, 10);

                        // Unused prefix and suffix positions arrive as 0xFF, the same filler
                        // saveBtn_Click writes. They are turned into 0x00, so the text keeps NUL
                        // characters instead of becoming shorter.
                        for (int i = 0; i < 10; i++)
                        {
                            if (soh[i] == 0xff)
                            {
                                soh[i] = 0x00;
                            }
                            if (eof[i] == 0xff)
                            {
                                eof[i] = 0x00;
                            }
                        }

                        sohTxt.Text = Encoding.ASCII.GetString(soh);
                        eofTxt.Text = Encoding.ASCII.GetString(eof);
                    }

                    // Bytes 4 and 5 equal to 0x00 0x66 are logged as a successful operation; any
                    // other values add no further log line.
                    if (recvData[4] == 0x00 && recvData[5] == 0x66)
                    {
                        if (enRABtn.Checked)
                        {
                            LogMsg("Operate Success");
                        }
                        else
                        {
                            LogMsg("操作成功");
                        }
                    }
                }
                ));
            }
            
        }

        /// <summary>
        /// true means a port is open: Open is disabled while Close, Get Config and Save Config are
        /// enabled; false does the reverse.
        /// </summary>
        private void setBtnEnable(bool enable)
        {
            openBtn.Enabled = !enable;
            closeBtn.Enabled = enable;
            getConfigBtn.Enabled = enable;
            saveBtn.Enabled = enable;
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            // The DataReceived handler stays attached to the closed port; the next Open builds and
            // subscribes a new one.
            serialPort.Close();
            setBtnEnable(false);
            if (enRABtn.Checked)
            {
                LogMsg("Serial Close");
            }
            else
            {
                LogMsg("串口关闭");
            }
            
        }

        private void getConfigBtn_Click(object sender, EventArgs e)
        {
            // A fixed query; the reader's reply is handled asynchronously by
            // SerialPortOnDataReceived, not here.
            byte[] cmd = { 0xac, 0x01, 0xCA, 0x00 };
            serialPort.Write(cmd, 0, 4);
            if (enRABtn.Checked)
            {
                LogMsg("Send Data：" + StrUtil.ToHexStrFromByte(cmd));
            }
            else
            {
                LogMsg("发送数据：" + StrUtil.ToHexStrFromByte(cmd));
            }
            
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            // The 26-byte frame holds four header bytes, byte 4 for order and suffix, byte 5 for
            // format, bytes 6 to 15 for the prefix and bytes 16 to 25 for the suffix, with 0xFF
            // marking unused positions.
            byte[] cmd = { 0xac, 0x01, 0xCA, 0x01,0x00,0x00, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff,0xff,
                           0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff};
            cmd[5] = (byte)(outFormatTxt.SelectedIndex + 1);

            byte outOrder = (byte)outOrderTxt.SelectedIndex;
            byte outSuffix = (byte)outSuffixTxt.SelectedIndex;
            // Order goes in the high nibble and suffix in the low one, the layout
            // SeparatingHighAndLowBits splits on receipt. For example, order 1, suffix 1 and
            // HEX_8H give cmd[4] = 0x11 and cmd[5] = 0x02.
            cmd[4] = (byte)((outOrder) << 4 | outSuffix);

            if (sohTxt.Text.Length > 0)
            {
                // Encoding.ASCII turns non-ASCII characters into '?'; the designer's MaxLength of
                // 10 keeps typed text within the ten bytes at 6 to 15.
                byte[] sohBytes = Encoding.ASCII.GetBytes(sohTxt.Text);
                for (int i = 0; i < sohBytes.Length; i++) {
                    cmd[6 + i] = sohBytes[i];
                }
            }

            if (eofTxt.Text.Length > 0) {
                byte[] eofBytes = Encoding.ASCII.GetBytes(eofTxt.Text);
                for (int i = 0; i < eofBytes.Length; i++) {
                    cmd[16 + i] = eofBytes[i];
                }
            }

            serialPort.Write(cmd, 0, 26);

            if (enRABtn.Checked)
            {
                LogMsg("Send Data：" + StrUtil.ToHexStrFromByte(cmd));
            }
            else
            {
                LogMsg("发送数据：" + StrUtil.ToHexStrFromByte(cmd));
            }
            
        }

        private void LogMsg(string msg)
        {
            // BeginInvoke lets both the UI thread and the serial worker thread log safely into the
            // control, without the worker waiting for the UI thread. Each entry is a timestamp
            // line and then the message, each followed by a blank line.
            this.BeginInvoke((Action)(() =>
            {
                logTxt.AppendText(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\n\n");
                logTxt.AppendText(msg+"\n\n");
            }));

        }

        private void logTxt_TextChanged(object sender, EventArgs e)
        {
            // Moving the caret to the end and scrolling keeps the newest entry in view after every
            // append.
            logTxt.SelectionStart = logTxt.Text.Length;
            logTxt.ScrollToCaret();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            logTxt.Clear();
        }

        /*
         * cmd 转 字符串
         */
        private string getDataTxt(byte[] cmd)
        {
            // Reads cmd[0] through cmd[9], so cmd must hold at least ten bytes; each appended byte
            // is written as two hex digits and a space.
            StringBuilder str = new StringBuilder();
            for (int i=0;i<10;i++)
            {
                if (cmd[i].Equals(0xff))
                {
                    continue;
                }
                else
                {
                    str.Append(string.Format("{0:X2} ",cmd[i]));
                }
            }
            return str.ToString();
        }

        private void cnRABtn_CheckedChanged(object sender, EventArgs e)
        {
            // Checking one radio button unchecks the other, so both handlers fire; this test lets
            // only the newly chosen language act.
            if (cnRABtn.Checked)
            {
                // switchCN clears and refills the order and suffix lists, resetting them to 0, so
                // the selections are saved first and restored by getConfig afterwards.
                saveConfig();
                switchCN();
                getConfig();
            }
            
        }

        private void enRABtn_CheckedChanged(object sender, EventArgs e)
        {
            if (enRABtn.Checked)
            {
                saveConfig();
                switchEn();
                getConfig();
            }
        }

        /*
         * 保存当前语言环境，对应的输出格式、输出顺序、输出后缀选择
         */
        private void saveConfig()
        {
            config[1] = outFormatTxt.SelectedIndex;
            config[2] = outOrderTxt.SelectedIndex;
            config[3] = outSuffixTxt.SelectedIndex;
        }

        /*
         * 获取之前的语言环境下对应的输出格式、输出顺序、输出后缀选择
         */
        private void getConfig()
        {
            outFormatTxt.SelectedIndex = config[1];
            outOrderTxt.SelectedIndex = config[2];
            outSuffixTxt.SelectedIndex = config[3];
        }

        private void switchEn()
        {
            this.groupBox1.Text = "Serial Settings";
            this.label1.Text = "Port:";
            this.label2.Text = "BaudRate:";
            this.openBtn.Text = "Open";
            this.closeBtn.Text = "Close";
            this.getConfigBtn.Text = "Get Config";
            this.saveBtn.Text = "Save Config";
            this.langGP.Text = "Language";
            this.groupBox2.Text = "Message";
            this.button3.Text = "Clear";
            this.groupBox3.Text = "CSNFormat";
            this.label4.Text = "Format:";
            this.label5.Text = "Sequence:";
            this.label6.Text = "Suffix:";

            // Clearing drops the selection; the language handlers restore it through getConfig.
            outOrderTxt.Items.Clear();
            outOrderTxt.Items.Add("0:UID Forward output (positive bit)");
            outOrderTxt.Items.Add("1:UID Reverse output (positive bit)");
            outOrderTxt.SelectedIndex = 0;

            outSuffixTxt.Items.Clear();
            outSuffixTxt.Items.Add("0:no enter");
            outSuffixTxt.Items.Add("1:add enter(CR)");
            outSuffixTxt.SelectedIndex = 0;

            sohLabel.Text = "custom pre:";
            eofLabel.Text = "costom suf:";
        }

        private void switchCN()
        {
            this.groupBox1.Text = "串口设置";
            this.label1.Text = "通讯端口号:";
            this.label2.Text = "波特率:";
            this.openBtn.Text = "打开";
            this.closeBtn.Text = "关闭";
            this.getConfigBtn.Text = "获取配置";
            this.saveBtn.Text = "保存配置";
            this.langGP.Text = "语言设置";
            this.groupBox2.Text = "打印输出";
            this.button3.Text = "清空";
            this.groupBox3.Text = "卡号输出格式";
            this.label4.Text = "输出格式:";
            this.label5.Text = "输出顺序:";
            this.label6.Text = "输出后缀:";

            outOrderTxt.Items.Clear();
            outOrderTxt.Items.Add("0:UID正向输出(正位元)");
            outOrderTxt.Items.Add("1:UID反向输出(正位元)");
            outOrderTxt.SelectedIndex = 0;

            outSuffixTxt.Items.Clear();
            outSuffixTxt.Items.Add("0:无后缀符");
            outSuffixTxt.Items.Add("1:加入Enter(CR)");
            outSuffixTxt.SelectedIndex = 0;


            sohLabel.Text = "前缀SOH:";
            eofLabel.Text = "后缀EOF:";

        }
    }
}
