using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows.Forms;

namespace JallaLin {
    // eeprom hex api interface
    public interface IHttpApi {
        byte[] ReadEeprom(int addrs, int count);
        bool WriteEeprom(int addrs, byte[] data);
    }

	// eeprom api interface via serial port
	public interface ISerialApi {
		byte[] ReadEeprom(Serial com, int addrs, int count, int wait);
		byte[] ReadEeprom(Serial com, int addrs, int count, int wait, int tries);
		bool WriteEeprom(Serial com, int addrs, byte[] data, int wait);
		bool WriteEeprom(Serial com, int addrs, byte[] data, int wait, int tries);
	}

	// console api to read/write .hex files
	// modeled after: http://en.wikipedia.org/wiki/Intel_HEX
	public interface IIntelHex {
		Hex[] GetPage(int index);
		Hex[] GetRecord(int index);
		string ToString();
		int PageCount { get; }
		int RecordCount { get; }
	}

	// avr image data structure
	public interface IAvrImage {
		Hex[] GetPage(int index);
		Hex[] GetPaddedPage(int index);
		byte GetPageCksum(int index);
		string ToString();
		int PageCount { get; }
		int RecordCount { get; }
	}

	// jnt image data structure
	public interface IJntImage {
		Hex[] GetPage(int index);
		Hex[] GetPaddedPage(int index);
		byte GetPageCksum(int index);
		string ToString();
		int PageCount { get; }
		int RecordCount { get; }
		ushort AppID { get; }
		ushort PcbID { get; }
		ushort Version { get; }
		ushort Flags { get; }
		int BootAddr { get; }
	}

	// programmer interface for jnt and avr images
	public interface IJntProg {
		bool Program(JntImage jntImg, string ip);
		bool Program(JntImage jntImg, Serial com, char target);
		bool Program(AvrImage avrImg, Serial com, char target);
	}

	// serial programmer interface
	public interface ISerProg {
		bool Program(JntImage jntImg, Serial com);
	}

	// serial port wrapper interface
	public interface ISerial {
		bool OpenPort(string com, int baud);
		bool ClosePort();
		string GetPort();
		int GetBaud();
		bool SendByte(byte data);
		bool SendBytes(byte[] bytes);
		bool SendString(string my_str);
		bool HasByte();
		Hex NextHex();
		string ReadString();
	}

	// hex group data structure
	public interface IHex {
		string GetPair ();
		byte GetByte ();
		string ToHexStr ();
		string ToString ();
		bool Equals (Hex h);
	}

	// contiguous list of data, good for working with ordered lists
	public class LinkedList<E> {
		private Node<E> head = null;
		private Node<E> tail = null;
		private int    size = 0;
		public LinkedList() { }
		
		// returns a node by index
		private Node<E> getNode(int index) {
			Node<E> n = head;
			for(int i = 0; i < size; i++) {
				if(i == index) return n;
				n = n.GetRight();
			}
			Console.WriteLine("cannot find node");
			return null;
		}
		
		// returns an element by index
		public E Get (int index) {
			// An index at or past size yields default(E); a negative index makes getNode return
			// null and this line throws. Each call walks from head, so ToArray is quadratic in
			// size.
			return (index < size) ? getNode(index).GetData() : default(E);
		}
		
		// something special when list is empty
		private void addToEmpty(E element) {
			Node<E> n = new Node<E>(element);
			head = n; tail = n;
			size++;
		}
		
		// add an element (alias for AddToTail)
		public void Add (E element) {
			AddToTail(element); }
		
		// add an element to front of list
		public void AddToHead (E element) {
			if(size == 0) addToEmpty(element);
			else {
				Node<E> n = new Node<E>(element);
				n.SetRight (head);
				head.SetLeft(n);
				head = n;
				size++;
			}
		}
		
		// add an element to end of list
		public void AddToTail (E element) {
			if(size == 0) addToEmpty(element);
			else {
				Node<E> n = new Node<E>(element);
				n.SetLeft(tail);
				tail.SetRight(n);
				tail = n;
				size++;
			}
		}
		
		// remove an element form list by index
		public void Remove (int index) {
			if(index < size) {
				if(index == 0) {
					// Removing index 0 leaves the new head's left link pointing at the removed
					// node; removing the only element sets head to null but tail still holds the
					// old node.
					head = head.GetRight();
				}
				else if(index == size-1) {
					tail = tail.GetLeft();
					if(tail != null) tail.SetRight(null);
				}
				// cut node and stich the remainder of the list together
				else {
					// Indices strictly between 0 and size-1 always have both neighbours, so l and
					// r are non-null here.
					Node<E> n = getNode(index), l = n.GetLeft(), r = n.GetRight();
					l.SetRight(r); r.SetLeft(l);
				}
				size--;
			}
		}
		
		// remove an element from the head of the list
		public E RemoveFromHead () {
			Node<E> n = head;
			// Throws on an empty list because head is null; size is not guarded. The new head
			// keeps a left link to the removed node, and tail is left pointing at it when this was
			// the last element.
			head = head.GetRight();
			size--;
			return n.GetData();
		}
		
		// remove an element from the tail of the list
		public E RemoveFromTail () {
			Node<E> n = tail;
			// Throws on an empty list.
			tail = tail.GetLeft();
			if(tail != null) tail.SetRight(null);
			else head = null;
			size--;
			return n.GetData();
		}
		
		// get current list size
		public int Size () { return size; }
		
		// return list as string
		public override string ToString () {
			Node<E> n = head;
			string s = "";
			while(n != null) {
				string data = n.GetData().ToString();
				s = s + data + " ";
				n = n.GetRight();
			}
			return s;
		}
		
		// convert to array structure
		public E[] ToArray () {
			E[] array = new E[this.Size()];
			for(int i = 0; i < this.Size(); i++)
				array[i] = this.Get(i);
			return array;
		}
	}

	// uses a LinkedList as a generic FIFO queue
	public class Queue<E> {
		LinkedList<E> queue = new LinkedList<E>();
		public void enqueue (E element) {
			queue.AddToTail (element);
		}
		public E dequeue () {
			return queue.RemoveFromHead();
		}
	}

	// uses a LinkedList as a generic LIFO stack
	public class Stack<E> {
		LinkedList<E> list = new LinkedList<E>();
		public void push (E element) {
			list.AddToHead (element);
		}
		public E pop () {
			return list.RemoveFromHead();
		}
	}

	// webclient wrapper to make http request easy
	public class Http {
		// time-out specific class
		private class TimedWebClient : WebClient {
			private int timeout;
			public int Timeout { get { return timeout; } set { timeout = value; } }
			public TimedWebClient() { Timeout = 600000; }
			protected override WebRequest GetWebRequest (Uri address) {
				WebRequest request = base.GetWebRequest (address);
				request.Timeout = this.Timeout;
				return request;
			}
		}
		
		// downloads webpage as string
		public static string Download (string URL) {
			// Five seconds per request, overriding the ten-minute default set by the constructor.
			TimedWebClient web = new TimedWebClient { Timeout = 5*1000 };
			
			// The second argument is the obsolete dontEscape flag, so the query text with its '|'
			// separators is used as written.
			Uri uri = new Uri(URL, true);
			return web.DownloadString(uri);
		}
	}
	
	// JackNet api interface (jack eeprom testing api)
	public class HttpApi : IHttpApi {
		private string ip;
		private int printlv = 0;
		// constructor(s)
		public HttpApi(string ip)
		{
			try {
			// Probe request only; any failure here becomes a "cannot connect" exception, and the
			// reply itself is discarded.
			Http.Download("http://"+ip+"/test");
			
			// Set only after the probe succeeds, so a constructed instance always has a reachable
			// base address.
			this.ip = "http://"+ip;
			} catch {
				throw new Exception("cannot connect to "+ip);
			}
		}
		
		/// <summary>
		/// printlv 1 prints each write reply and its OK; 2 also prints the full set command.
		/// </summary>
		public HttpApi (string ip, int printlv) : this(ip) {
			this.printlv = printlv;
		}
		
		// read from eeprom memory
		// arguments: some data address, byte count
		// returns: a sequential list of bytes, throws when all tries fail
		private int maxtries = 10;
		public byte[] ReadEeprom (int addrs, int count) {
			// Limit checked before any request; counts of 650 or more are rejected outright.
			if(count >= 650)
				throw new Exception("data length exceeds 650 hex pairs");
			int retry = maxtries;
			// Any failure, whether network, a short reply or a parse error, costs one try; after
			// maxtries failures the method throws instead of returning.
			while(retry > 0)
			try {
				// download urlstr as string, split by delimiter |
				// api format of: http://site_ip/(c)(d)|(format)|(addr)|(count)
				// example: http://192.168.1.100/api/eeprom?get|hex|5000|128
				// store data in byte array
				string urlstr = this.ip + "/api/eeprom?get|hex|" + addrs + "|" + count;
				string whole = Http.Download(urlstr);
				string [] info = whole.Split('|');
				// The address and count echoed back are parsed, which makes a malformed reply fail
				// and retry, but they are not compared with the request.
				int recv_addrs = Int32.Parse(info[3]);
				int recv_count = Int32.Parse(info[4]);
				string hex_data = info[5].Trim();
				byte[] data = Binary.HexStrToBytes(hex_data);
				return data;
			} catch {
				retry--;
				System.Console.WriteLine("trying again ["+retry+"]");
			}
			throw new Exception("cannot read from eeprom!");
		}
		
		// write to eeprom memory
		// arguments: some data address, a sequential list of bytes
		// return: true at success, false otherwise
		public bool WriteEeprom (int addrs, byte[] data) {
			if(data.Length >= 650)
				throw new Exception("data length exceeds 650 hex pairs");
			// partial cksum calculation using truncated values wrap-around
			byte scr_cksum = 0;
			string hex_str = "";
			int count = 0;
			for(; count < data.Length; count++)
			{
				// cksum and hex-string conversion
				byte tmp = data[count];
				scr_cksum += tmp;
				Hex hex = new Hex(tmp);
				hex_str += hex.GetPair();
			}
			// make several attempts (the api might timeout due connection reset)
			int retry = maxtries;
			// A reply that parses but does not match the address, count and checksum costs a try
			// like a failed request.
			while(retry > 0)
			try {
				// set command via string
				string setcmd = this.ip+"/api/eeprom?set|hex|" + addrs + "|" + count + "|" + hex_str;
				if(printlv >= 2)
					System.Console.WriteLine("sent: " + setcmd);
				string resp = Http.Download(setcmd);
				if(printlv >= 1)
					System.Console.Write("recv: " + resp);
				// check response
				string [] info = resp.Split('|');
				int recv_addrs = Int32.Parse(info[3]);
				int recv_count = Int32.Parse(info[4]);
				// The checksum comes back as a decimal integer and is compared against the byte
				// sum widened to int.
				int recv_cksum = Int32.Parse(info[5]);
				// verify response
				if(recv_addrs == addrs && recv_count == count && recv_cksum == scr_cksum) {
					if(printlv >= 1)
						System.Console.WriteLine("\t[OK]");
					return true;
				}
				throw new Exception("reply does not match");
			} catch {
				retry--;
				System.Console.WriteLine("trying again ["+retry+"]");
			}
			return false;
		}
		
	}
	
	// telnet interface wrapper to make socket connection/transfer easy
	public class Telnet {
		/// <summary>
		/// One static socket is shared by every caller; Connect closes the previous one before
		/// replacing it, and closes its own when the connect fails.
		/// </summary>
		private static Socket socket;
		// opens socket and connects to server ip
		public static bool Connect (string ip_string, int port) {
			if(socket != null) socket.Close();
			socket = new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.Tcp);
			try {
				socket.Connect(IPAddress.Parse(ip_string),port);
				return true;
			} catch { socket.Close(); return false; }
		}

		public static bool Connected () {
			// Throws if Connect has never been called, since socket is still null.
			return socket.Connected;
		}

		public static void Close () {
			socket.Close();
		}
		
		// send a byte array via telnet socket
		public static bool SendBytes (byte[] bytes) {
			if(!Telnet.Connected()) return false;
			int sent = 0;
			do {
				try {
				// increment sent bytes by sent bytes
				sent += socket.Send(bytes, sent, bytes.Length - sent, SocketFlags.None);
				} catch {
					throw new Exception("cannot send bytes via telnet");
				}
			// continue until bytes have been sent
			} while(sent < bytes.Length);
			return true;
		}
		
		//sends a string object
		public static bool SendString (string message) {
			Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(message);
			return SendBytes(bytes);
		}
		
		// receives bytes and fills them in buffer. returns bytes received
		public static int Receive (byte[] buffer) {
			// Blocks until data arrives; returns 0 once the peer has closed the connection.
			return socket.Receive(buffer);
		}
	}

	// wrapper to get current date and time easier
	public class Clock {
		public static int GetYear () {
			return System.DateTime.Now.Year;
		}
		public static int GetMonth () {
			return System.DateTime.Now.Month;
		}
		public static int GetDay () {
			return System.DateTime.Now.Day;
		}
		public static int GetHour () {
			int h = System.DateTime.Now.Hour;
			while(h > 12) h -= 12;
			if(h == 0) h = 12;
			return h;
		}
		public static int GetMinute () {
			return System.DateTime.Now.Minute;
		}
		public static int GetSecond () {
			return System.DateTime.Now.Second;
		}
		// note: SUN = 1, MON = 2, TUE = 3 ... SAT = 7
		public static int GetWeekDay () {
			// DayOfWeek counts Sunday as 0, so Sunday becomes 1 and Saturday 7.
			return 1 + (int) System.DateTime.Now.DayOfWeek;
		}
		public static bool IsPm () {
			return System.DateTime.Now.Hour >= 12 ? true : false;
		}
		// return command string for setting device date
		public static string DateCmdStr () {
			// Each getter reads DateTime.Now on its own, so a call made just as the day or second
			// rolls over can mix values from two moments.
			return "setdate " + GetYear() + " " + GetMonth() + " " + GetDay();
		}
		// return command string for setting device time
		public static string TimeCmdStr () {
			return "settime " + GetHour() + " " + GetMinute() + " " + GetSecond();
		}
		// return command string for setting AM or PM
		public static string AmPmCmdStr () {
			return IsPm() ? "set pm" : "set am";
		}
		public static string WkdCmdStr () {
			return "setwkd " + GetWeekDay();
		}
	}
	
	// wrapper to call jsmin (javascript minifier tool)
	public class Minifier {
		public static void MinJS (string in_path, string out_path) {
			System.Console.WriteLine("created " + out_path + " ...");
			Process p = new Process();
			p.StartInfo.FileName = "jsmin.exe";
			// Paths are wrapped in quotes so spaces survive; -clobber lets jsmin overwrite an
			// existing output file.
			p.StartInfo.Arguments = "\"" + @in_path + "\" -o \"" + @out_path + "\" -clobber";
			p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			p.StartInfo.CreateNoWindow = true;
			p.Start();
			// Blocks until jsmin exits; its exit code is not checked.
			p.WaitForExit();
			p.Close();
		}
	}

}
