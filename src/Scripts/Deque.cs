/*
 * Items live in an array whose length starts at 8 and only doubles, beginning at head and wrapping
 * past the end. Index maps a logical position to its slot, and every add calls Grow first so a
 * slot is always free.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 양쪽 끝에서 넣고 뺄 수 있는 원형 버퍼 덱.
/// </summary>
public class Deque<T> : IEnumerable<T>
{
    private T[] buffer = new T[8];
    private int head;

    public int Count { get; private set; }

    private int Index(int offset) => (head + offset) % buffer.Length;

    private void Grow()
    {
        if (Count < buffer.Length)
            return;

        // Copies in logical order so the items start at index 0. For example, with length 8, head
        // 6 and Count 8, slots 6, 7 and 0 to 5 are copied to slots 0 to 7 of a 16-slot array.
        T[] next = new T[buffer.Length * 2];
        for (int i = 0; i < Count; i++)
            next[i] = buffer[Index(i)];
        buffer = next;
        head = 0;
    }

    public void AddFront(T item)
    {
        Grow();
        head = (head - 1 + buffer.Length) % buffer.Length;
        buffer[head] = item;
        Count++;
    }

    public void AddBack(T item)
    {
        Grow();
        buffer[Index(Count)] = item;
        Count++;
    }

    public T PopFront()
    {
        T item = PeekFront();
        // Clearing the slot drops the array's reference to the removed item.
        buffer[head] = default;
        head = Index(1);
        Count--;
        return item;
    }

    public T PopBack()
    {
        T item = PeekBack();
        buffer[Index(Count - 1)] = default;
        Count--;
        return item;
    }

    public T PeekFront()
    {
        // Both pops read through the peeks, so popping an empty deque throws here.
        if (Count == 0)
            throw new InvalidOperationException("Deque is empty.");
        return buffer[head];
    }

    public T PeekBack()
    {
        if (Count == 0)
            throw new InvalidOperationException("Deque is empty.");
        return buffer[Index(Count - 1)];
    }

    public void Clear()
    {
        Array.Clear(buffer, 0, buffer.Length);
        head = 0;
        Count = 0;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < Count; i++)
            yield return buffer[Index(i)];
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
