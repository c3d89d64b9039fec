/*
 * Last-in, first-out stack of ints in an array that starts at 16 slots and doubles when filled.
 */
using System;
namespace SftpClient
{
internal sealed class IntStack
{
    private int[] items = new int[16];
    private int capacity = 16;
    private int size = 0;
    public void Clear()
    {
        this.size = 0;
    }
    public void Push(int value)
    {
        this.items[this.size++] = value;
        // Grows right after the write that fills the array, so the next Push always finds a free
        // slot: the 16th push makes it 32.
        if (this.size == this.capacity)
        {
            this.capacity = this.capacity * 2;
            int[] Value = new int[this.capacity];
            Array.Copy((Array) this.items, 0, (Array) Value, 0, this.size);
            this.items = Value;
        }
    }

    public int Pop()
    {
        int[] array0 = this.items;
        this.size = this.size - 1;
        return array0[this.size];
    }
    public int Peek()
    {
        return this.items[this.size - 1];
    }

    public int Count()
    {
        return this.size;
    }
}
}
