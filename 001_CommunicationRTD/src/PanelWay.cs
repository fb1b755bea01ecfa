/*
 * Packs a panel's directions into one flags value. The low four bits hold the first way as Left 1,
 * Up 2, Down 4, Right 8, and bits 4 to 7 hold the last way. From bit 8 up, each further 4-bit
 * group holds a next way. The accessors shift and mask these groups, GetConnectWay mirrors a group
 * to the opposite sides, and GetSize walks the next-way groups to count steps.
 */
using UnityEngine;

public struct PanelWay
{
    public enum WayType
    {
        WayTypeNone  = 0x00,
        WayTypeLeft  = 0x01,
        WayTypeUp    = 0x02,
        WayTypeDown  = 0x04,
        WayTypeRight = 0x08,

        WayTypeMask     = 0x0f,
        /// <summary>
        /// WayTypeMaskBitSize, WayTypeNextBitSize and WayTypeNextBitStart are used as shift counts
        /// and a loop bound, not as flags.
        /// </summary>
        WayTypeMaskBitSize = 4, 

        WayTypeRandom = 0x80, 

        WayTypeNextNone     = 0,
        WayTypeNextLeft     = (WayTypeLeft),
        WayTypeNextUp       = (WayTypeUp),
        WayTypeNextDown     = (WayTypeDown),
        WayTypeNextRight    = (WayTypeRight),
        WayTypeNextMask     = WayTypeMask,
        WayTypeNextBitSize  = 4,
        WayTypeNextBitStart = 8,
    };

    public WayType WayBit;

    public void Clear()
    {
        this.WayBit = WayType.WayTypeNone;
    }

    public bool IsEmpty()
    {
        return ( this.WayBit == WayType.WayTypeNone );
    }

    public void Copy(PanelWay panelway)
    {
        this.WayBit = panelway.WayBit;
    }

    public WayType GetFirstWay()
    {
        return ( this.WayBit & WayType.WayTypeMask );
    }

    public void SetFirstWay(WayType way)
    {
        // Clears only the low group, so the last and next ways survive; AddFirstWay instead ORs
        // and can combine several directions.
        this.WayBit &= ~(WayType.WayTypeMask);
        this.WayBit |= way;
    }

    public void AddFirstWay(WayType way)
    {
        this.WayBit |= way;
    }

    public WayType GetLastWay()
    {
        WayType last = (WayType)((int)(this.WayBit) >> (int)WayType.WayTypeMaskBitSize);
        return ( last & WayType.WayTypeMask );
    }
    public WayType GetNextWay(int index)
    {
        int shift = ((int)WayType.WayTypeNextBitStart) + index * ((int)WayType.WayTypeNextBitSize);
        WayType next = (WayType)((int)(this.WayBit) >> shift);

        return ( next & WayType.WayTypeMask );
    }

    public WayType GetConnectWay(int index)
    {
        int shift = ((int)WayType.WayTypeNextBitStart) + index * ((int)WayType.WayTypeNextBitSize);
        WayType way = (WayType)((int)(this.WayBit) >> shift);

        way &= WayType.WayTypeMask;
        // Swaps each direction bit with its opposite, Left 1 with Right 8 and Up 2 with Down 4.
        // Example: Left|Up (3) becomes Right|Down (12).
        way = (WayType)(((int)(way & WayType.WayTypeLeft)<<3) | ((int)(way & WayType.WayTypeUp)<<1) | ((int)(way & WayType.WayTypeDown)>>1) | ((int)(way & WayType.WayTypeRight)>>3));
        return way; 
    }

    /// <summary>
    /// rnum is 1 plus the Right steps and cnum is 1 plus the Up or Down steps; any Up makes cnum
    /// negative. Example: Right, Up, Up, then an empty group gives rnum 2 and cnum -3. Left and
    /// multi-bit groups add nothing.
    /// </summary>
    public void GetSize(out int rnum, out int cnum)
    {
        rnum = 1;
        cnum = 1;
        int dir = 1;
        for(int i = 0; i < (int)WayType.WayTypeNextBitSize; ++i) {
            WayType next = this.GetNextWay(i);
            switch(next)
            {
            case WayType.WayTypeNone:
                // The sign is applied when an empty step ends the walk, or after all 4 steps.
                cnum *= dir;
                return;

            case WayType.WayTypeLeft:
                break;
            case WayType.WayTypeUp:
                dir = -1;
                cnum += 1;
                break;
            case WayType.WayTypeDown:
                cnum += 1;
                break;
            case WayType.WayTypeRight:
                rnum += 1;
                break;
            default:
                break;
            }
        }
        cnum *= dir;
    }
}
