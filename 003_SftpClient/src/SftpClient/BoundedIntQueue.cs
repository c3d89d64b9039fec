using System;

namespace SftpClient {
    /// <summary>
    /// Fixed-size FIFO of ints. Once count reaches capacity, Enqueue returns 1 instead of growing
    /// the array.
    /// </summary>
    internal sealed class BoundedIntQueue {
		// Properties.
		
		public ArchiveEntry Tracker = null;
		private int capacity = 128; // capacity is 128 entries by default
		private int[] items = null;
		private int count = 0;
		private int flags = 0;
		
		internal BoundedIntQueue() {
			items = new int[capacity];
		}
		
		// Methods.
		
		// Adds an id to the end of the queue. Returns 1 if the queue is full.
		public int Enqueue(int a) {
			if (count < capacity) {
				items[count] = a;
				count++;
				return 0;
			} else return 1;
		}
		
		// Removes the given id from the start of the queue. Returns 1 if the id is not at the start.
		public int RemoveIfFirst(int a) {
			if (count > 0 && items[0] == a) {
				// Shifts the remaining entries down one slot so the head always stays at index 0.
				for (int c = 1; c < count; c++) items[c - 1] = items[c];
				count--;
				return 0;
			} else return 1;
		}
		
		internal int Peek() {
			return (count > 0 ? items[0] : -1);
		}
		
		internal bool IsFull() {
			return count == capacity;
		}
		
		internal int Count() {
			return count;
		}
		
		internal int GetFlags() {
			return flags;
		}	
		
		internal int SetFlags( int a ) {
			flags = a;
			return 0;
		}	
		
		internal int SetCapacity( int a ) {
			capacity = a;
			// The array only ever grows; lowering capacity keeps the larger array.
			if (a > items.Length) Array.Resize(ref items, a);
			return 0;
		}
	}
}
