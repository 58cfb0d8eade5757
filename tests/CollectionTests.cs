using Xunit;

/// <summary>The deque the beat bars scroll through and the sort that orders notes.</summary>
public class CollectionTests
{
    [Fact]
    public void DequeKeepsOrderFromBothEndsAcrossGrowth()
    {
        var deque = new Deque<int>();
        // Round i puts i at the back and -i-1 at the front, leaving -20..19 in order.
        for (int i = 0; i < 20; i++)
        {
            deque.AddBack(i);
            deque.AddFront(-i - 1);
        }
        Assert.Equal(40, deque.Count);
        Assert.Equal(Enumerable.Range(-20, 40), deque);
        Assert.Equal((-20, 19), (deque.PeekFront(), deque.PeekBack()));

        // Moving one item from each end to the other end leaves the order unchanged.
        deque.AddBack(deque.PopFront());
        deque.AddFront(deque.PopBack());
        Assert.Equal(Enumerable.Range(-20, 40), deque);
        Assert.Equal((-20, 19), (deque.PopFront(), deque.PopBack()));

        deque.Clear();
        Assert.Empty(deque);
        // Peeking an empty deque throws rather than returning a default.
        Assert.Throws<InvalidOperationException>(() => deque.PeekBack());
    }

    [Fact]
    public void QuickSortOrdersInPlaceWithDuplicates()
    {
        // The fixed seed keeps the 500 values repeatable. Only 50 possible values force many
        // duplicates.
        var random = new System.Random(3);
        var values = Enumerable.Range(0, 500).Select(_ => random.Next(50)).ToArray();
        var expected = values.OrderBy(v => v).ToArray();
        Sort.QuickSort(values);
        Assert.Equal(expected, values);

        // An empty array must pass without an exception.
        var empty = new int[0];
        Sort.QuickSort(empty);
        Assert.Empty(empty);
    }
}
