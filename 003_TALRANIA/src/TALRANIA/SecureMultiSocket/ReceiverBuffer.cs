/*
 * Queues received chunks in a ring of 4096 preallocated 1024-byte slots, each with its own byte
 * count. A producer fills the head slot and calls NextHead to publish it, while a consumer reads
 * the tail slot and calls NextTail to release it. Data is waiting whenever the two indices differ.
 */
using System.Collections.Generic;

namespace TALRANIA.SecureMultiSocket {
	class ReceiverBuffer {
		private const int MAX = 4096;
		public const int BUFFCAP = 1024;
		private System.Collections.Generic.List<byte[]> buffer = null;
		private int[] bufferCount = null;
		private int tailPointer, headPointer;

		public ReceiverBuffer() {
			buffer = new List<byte[]>(MAX);
			bufferCount = new int[MAX];

			for (int i = 0; i < MAX; ++i) {
				buffer.Add(new byte[BUFFCAP]);
			}

			tailPointer = 0;
			headPointer = 0;
		}

		public bool HasData() {
			if (headPointer == tailPointer)
				return false;
			return true;
		}
		public byte[] HeadBuffer {
			get {
				byte[] rVal = null;
				lock (buffer) {
					rVal = buffer[headPointer];
				}
				return rVal;
			}
		}

		public int HeadCounter {
			get {
				return bufferCount[headPointer];
			}
			set {
				bufferCount[headPointer] = value;
			}
		}

		public bool NextHead() {
			int HL = 0;
			int TL = 0;

			lock (buffer) {
				HL = headPointer;
				TL = tailPointer;
			}

			// One slot always stays empty so a full ring differs from an empty one, so at most
			// 4095 slots hold data; with head 4095 and tail 0 this refuses.
			if ((HL + 1) % MAX == TL)
				return false;

			++headPointer;
			if (!(headPointer < MAX))
				headPointer = 0;


			return true;
		}

		public byte[] TailBuffer {
			get {
				byte[] rVal = null;
				lock (buffer) {
					rVal = buffer[tailPointer];
				}
				return rVal;
			}
		}

		public int TailCounter {
			get {
				return bufferCount[tailPointer];
			}
			set {
				bufferCount[tailPointer] = value;
			}
		}
		public bool NextTail() {
			int HL = 0;
			int TL = 0;

			lock (buffer) {
				HL = headPointer;
				TL = tailPointer;
			}

			// Equal indices mean nothing is queued, so the tail does not move.
			if (HL == TL)
				return false;

			++tailPointer;
			if (!(tailPointer < MAX))
				tailPointer = 0;

			return true;
		}
	}
}
