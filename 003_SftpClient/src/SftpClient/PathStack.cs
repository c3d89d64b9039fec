/*
 * Stack of names, each with an integer index that starts at 0 and is set or bumped only on the top
 * entry; parallel arrays start at 16 slots and double together. A separate tag is kept apart from
 * Push and Pop.
 */
using System;
namespace SftpClient
{
internal sealed class PathStack
{
    private string[] names = new string[16];
    private int[] indices = new int[16];
    private int[] visits = new int[16];
    private int capacity = 16;
    private int depth = 0;
    private int tag = 0;

    public void Push(string str)
    {
        // Checked before writing, so every parallel array grows in the same step and keeps the
        // same length.
        if (this.depth == this.capacity)
        {
            this.capacity = this.capacity * 2;
            string[] sValue = new string[this.capacity];
            Array.Copy((Array) this.names, 0, (Array) sValue, 0, this.depth);
            this.names = sValue;
            int[] n0 = new int[this.capacity];
            Array.Copy((Array) this.indices, 0, (Array) n0, 0, this.depth);
            this.indices = n0;
            int[] n1 = new int[this.capacity];
            Array.Copy((Array) this.visits, 0, (Array) n1, 0, this.depth);
            this.visits = n1;
        }
        ++this.visits[this.depth];
        this.names[this.depth] = str;
        this.indices[this.depth] = 0;
        ++this.depth;
    }
    public void Pop()
    {
        // Pop clears the counter of the slot above the removed entry; when the stack is full that
        // slot doesn't exist, hence the bound check.
        if (this.depth < this.capacity)
            this.visits[this.depth] = 0;
        --this.depth;
    }
    public void SetTag(int value)
    {
        this.tag = value;
    }
    public int GetTag()
    {
        return this.tag;
    }
    public string Peek()
    {
        return this.names[this.depth - 1];
    }
    public string ItemAt(int index)
    {
        return this.names[index];
    }
    public void SetTopIndex(int value)
    {
        this.indices[this.depth - 1] = value;
    }
    public void IncrementTopIndex()
    {
        ++this.indices[this.depth - 1];
    }
    public int Count()
    {
        return this.depth;
    }
}
}
