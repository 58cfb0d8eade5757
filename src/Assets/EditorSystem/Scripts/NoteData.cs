/*
 * Stores one chart note and works out how many combo counts it is worth.
 */
using UnityEngine;

[System.Serializable]
public struct NoteData
{
    public NOTE type;
    public int index;
    public double headMilliSec;
    public double tailMilliSec;

    public int ComboCount()
    {
        switch(type)
        {
            case NOTE.Single:
            return 1;
            
            case NOTE.Long:
            // A long note scores its head plus one count per started interval. If notePerMilliSec
            // is 125, the interval is 500 ms, and a 1200 ms hold gives 1 + ceil(2.4) = 4.
            return 1 + Mathf.CeilToInt((float)((tailMilliSec - headMilliSec) / (Music.Instance.notePerMilliSec * 4.0)));
        }
        // Any other note type counts for nothing.
        return 0;
    }
}
