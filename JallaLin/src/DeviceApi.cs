/*
 * A text command protocol for a device on a Serial link. SendCmd clears pending input, writes a
 * command ended by CR LF, sleeps for the given milliseconds, then reads the arrived bytes as one
 * trimmed string. TrimEcho strips the device's echo of the command so callers see the reply line.
 * Each operation has a single-shot form returning a reply or success flag, and a retrying form
 * that calls it up to tries times and lengthens the wait after each failure. The mode and clock
 * retry forms throw when tries run out; the ID, user, version, MAC and IP forms return an empty
 * string or false.
 */
using System.Text;
using System.Threading;

namespace JallaLin {

    public class DeviceApi {

        public string SendCmd(Serial com, int wait, string cmd) {
            // Flushing first keeps leftover bytes from an earlier reply out of this one's result.
            com.Flush();
            
            // The doubled backslashes log the terminator as visible text rather than as real line
            // breaks.
            System.Console.WriteLine("send: " + cmd + "\\r\\n");
            
            com.SendBytes(Encoding.ASCII.GetBytes(cmd + "\r\n"));

            // The reply is only what arrived within wait ms. A slow device yields a partial or
            // empty string, which the retry forms answer with a longer wait.
            Thread.Sleep(wait);
            string recv = com.ReadString().Trim();
            
            System.Console.WriteLine("recv: " + recv);
            return recv;
        }
        
        /// <summary>
        /// When the reply starts with the echoed command and has a newline, returns only the second
        /// line. For example "getid\n1234" gives "1234", and the echo alone gives "".
        /// </summary>
        public string TrimEcho(string recv, string echo) {
            if (recv.IndexOf(echo) == 0)
                if (!(recv.IndexOf("\n") < 0))
                    return recv.Split('\n')[1].Trim();
                else
                    return "";
            // Replies that do not start with the echo pass through unchanged.
            return recv;
        }
        
        /// <summary>
        /// Milliseconds added to wait after each failed attempt. The WriteMAC and WriteIP retry
        /// loops add 100 instead.
        /// </summary>
        int MS_INC = 10;
        
        public string ReadID(Serial com, int wait) {
            // Any exception from the link becomes an empty string, which the retry form treats as
            // a failure.
            try {
                string recv = SendCmd(com, wait, "getid");
                recv = TrimEcho(recv, "getid");
                
                System.Console.WriteLine("recv: " + recv);
                
                return recv;
            } catch {
                return "";
            }
        }
        
        /// <summary>
        /// Example: tries 3 and wait 50 make attempts at 50, 60 and 70 ms, then give up with an
        /// empty string.
        /// </summary>
        public string ReadID(Serial com, int wait, int tries) {
            while (tries > 0) {
                string recv = ReadID(com, wait);
                if (recv.Length != 0)
                    return recv;
                tries--;
                wait += MS_INC;
            }
            return "";
        }
        
        public string ReadUser(Serial com, int wait) {
            try {
                string recv = SendCmd(com, wait, "getuser");
                recv = TrimEcho(recv, "getuser");
                
                System.Console.WriteLine("recv: " + recv);
                
                return recv;
            } catch {
                return "";
            }
        }
        
        /// <summary>
        /// Same retry pattern as ReadID: an empty reply counts as a failure.
        /// </summary>
        public string ReadUser(Serial com, int wait, int tries) {
            while (tries > 0) {
                string recv = ReadUser(com, wait);
                if (recv.Length != 0)
                    return recv;
                tries--;
                wait += MS_INC;
            }
            return "";
        }
        
        public string ReadVer(Serial com, int wait) {
            try {
                string recv = SendCmd(com, wait, "getver");
                recv = TrimEcho(recv, "getver");
                
                System.Console.WriteLine("recv: " + recv);
                
                return recv;
            } catch {
                return "";
            }
        }
        
        /// <summary>
        /// Same retry pattern as ReadID, applied to the version query.
        /// </summary>
        public string ReadVer(Serial com, int wait, int tries) {
            while (tries > 0) {
                string recv = ReadVer(com, wait);
                if (recv.Length != 0)
                    return recv;
                tries--;
                wait += MS_INC;
            }
            return "";
        }
        
        /// <summary>
        /// Reads the user level and sends !advance only if the level differs. It then reads again,
        /// so the result reflects the device's state rather than the command's reply.
        /// </summary>
        public bool AdvanceMode(Serial com, int wait) {
            try {
                var user = ReadUser(com, wait);
                System.Console.WriteLine("user: " + user);
                if (!user.Equals("advance")) {
                    SendCmd(com, wait, "!advance");
                }
                user = ReadUser(com, wait);
                return user.Equals("advance");
            } catch { }
            return false;
        }
        
        /// <summary>
        /// Throws instead of returning false when every try fails.
        /// </summary>
        public void AdvanceMode(Serial com, int wait, int tries) {
            while (tries > 0) {
                if (AdvanceMode(com, wait))
                    return;
                tries--;
                wait += MS_INC;
            }
            throw new System.Exception("AdvanceMode() tried");
        }
        
        /// <summary>
        /// Mirrors AdvanceMode, targeting the normal level with !normal.
        /// </summary>
        public bool NormalMode(Serial com, int wait) {
            try {
                var user = ReadUser(com, wait);
                System.Console.WriteLine("user: " + user);
                if (!user.Equals("normal")) {
                    SendCmd(com, wait, "!normal");
                }
                user = ReadUser(com, wait);
                return user.Equals("normal");
            } catch { }
            return false;
        }
        
        public void NormalMode(Serial com, int wait, int tries) {
            while (tries > 0) {
                if (NormalMode(com, wait))
                    return;
                tries--;
                wait += MS_INC;
            }
            throw new System.Exception("NormalMode() tried");
        }
        
        /// <summary>
        /// Unlike the read methods, this one catches no exceptions, and neither does its retry
        /// form, so a failure inside SendCmd reaches the caller.
        /// </summary>
        public string WriteMAC(Serial com, int wait, string macaddr) {
            string cmd = "setmac " + macaddr;
            string recv = SendCmd(com, wait, cmd);
            recv = TrimEcho(recv, cmd);

            System.Console.WriteLine("recv: " + recv);
            return recv;
        }
        
        public bool WriteMAC(Serial com, int wait, string macaddr, int tries) {
            while (tries > 0) {
                string recv = WriteMAC(com, wait, macaddr);
                // Success means the trimmed reply begins with ok|mac|. Any other reply is retried
                // with 100 ms more wait.
                if (recv.IndexOf("ok|mac|") == 0)
                    return true;
                tries--;
                wait += 100;
            }
            return false;
        }
        
        public string WriteIP(Serial com, int wait, string ipaddr) {
            string cmd = "setip " + ipaddr;
            string recv = SendCmd(com, wait, cmd);
            recv = TrimEcho(recv, cmd);

            System.Console.WriteLine("recv: " + recv);
            return recv;
        }
        
        public bool WriteIP(Serial com, int wait, string ipaddr, int tries) {
            while (tries > 0) {
                string recv = WriteIP(com, wait, ipaddr);
                // Success means the reply begins with ok|ip|.
                if (recv.IndexOf("ok|ip|") == 0)
                    return true;
                tries--;
                wait += 100;
            }
            return false;
        }
        
        public bool SetDate(Serial com, int wait) {
            try {
                // Clock.DateCmdStr supplies the command text. The same string goes to TrimEcho so
                // the echo is recognised.
                string cmd = Clock.DateCmdStr();
                string recv = SendCmd(com, wait, cmd);
                
                System.Console.WriteLine("sent: " + cmd);
                
                recv = TrimEcho(recv, cmd);

                System.Console.WriteLine("recv: " + recv);
                
                // Any reply beginning with ok counts as success.
                if (recv.IndexOf("ok") == 0)
                    return true;
                else
                    return false;
            } catch {
                return false;
            }
        }
        
        /// <summary>
        /// Throws when all tries fail.
        /// </summary>
        public void SetDate(Serial com, int wait, int tries) {
            while (tries > 0) {
                if (SetDate(com, wait))
                    return;
                tries--;
                wait += MS_INC;
            }
            throw new System.Exception("SetDate() tried");
        }
        
        public bool SetTime(Serial com, int wait) {
            try {
                string cmd = Clock.TimeCmdStr();
                string recv = SendCmd(com, wait, cmd);
                
                System.Console.WriteLine("sent: " + cmd);
                
                recv = TrimEcho(recv, cmd);
                
                System.Console.WriteLine("recv: " + recv);
                
                if (recv.IndexOf("ok") == 0)
                    return true;
                else
                    return false;
            } catch {
                return false;
            }
        }
        
        public void SetTime(Serial com, int wait, int tries) {
            while (tries > 0) {
                if (SetTime(com, wait))
                    return;
                tries--;
                wait += MS_INC;
            }
            throw new System.Exception("SetTime() tried");
        }
        
        /// <summary>
        /// Same send, trim and ok check as SetDate and SetTime, using the command text from
        /// Clock.AmPmCmdStr.
        /// </summary>
        public bool SetAmPm(Serial com, int wait) {
            try {
                string cmd = Clock.AmPmCmdStr();
                string recv = SendCmd(com, wait, cmd);
                
                System.Console.WriteLine("sent: " + cmd);
                
                recv = TrimEcho(recv, cmd);
                
                System.Console.WriteLine("recv: " + recv);
                
                if (recv.IndexOf("ok") == 0)
                    return true;
                else
                    return false;
            } catch {
                return false;
            }
        }
        
        public void SetAmPm(Serial com, int wait, int tries) {
            while (tries > 0) {
                if (SetAmPm(com, wait))
                    return;
                tries--;
                wait += MS_INC;
            }
            throw new System.Exception("SetAmPm() tried");
        }

    }

}
