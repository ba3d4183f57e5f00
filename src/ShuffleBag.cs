using System.Collections.Generic;

/// <summary>
/// Hands out the items in a random order, none again until all have been handed out.
/// </summary>
public class ShuffleBag<T>
{
    private readonly T[] m_Items;
    private int m_Next;

    public ShuffleBag(T[] items)
    {
        m_Items = (T[])items.Clone();
        m_Next = m_Items.Length;
    }

    public T Next()
    {
        if (m_Next >= m_Items.Length)
        {
            m_Items.Shuffle();
            m_Next = 0;
        }
        return m_Items[m_Next++];
    }
}
