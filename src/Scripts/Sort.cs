/*
 * Sorts in place with a Hoare-style quicksort around the middle element. An empty array gives
 * right = -1, so the loop never runs.
 */
using System;

public static class Sort
{
    /// <summary>
    /// 배열을 제자리에서 오름차순 정렬한다.
    /// </summary>
    public static void QuickSort<T>(T[] array) where T : IComparable<T>
    {
        QuickSort(array, 0, array.Length - 1);
    }

    private static void QuickSort<T>(T[] array, int left, int right) where T : IComparable<T>
    {
        while (left < right)
        {
            T pivot = array[left + (right - left) / 2];
            int i = left, j = right;
            while (i <= j)
            {
                while (array[i].CompareTo(pivot) < 0) i++;
                while (array[j].CompareTo(pivot) > 0) j--;
                if (i <= j)
                {
                    (array[i], array[j]) = (array[j], array[i]);
                    i++;
                    j--;
                }
            }

            // 작은 쪽을 재귀로, 큰 쪽은 반복으로 처리한다.
            if (j - left < right - i)
            {
                QuickSort(array, left, j);
                left = i;
            }
            else
            {
                QuickSort(array, i, right);
                right = j;
            }
        }
    }
}
