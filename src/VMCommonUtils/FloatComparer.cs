/*
 * Tests float3 vectors for exact per-component equality, so hash-based collections treat identical
 * vectors as one key.
 */
using System.Collections.Generic;
using System.Collections;

namespace VMCommonUtils
{
public class FloatComparer : IEqualityComparer<float3>
{
    public bool Equals(float3 first, float3 second)
    {
        if (first.x != second.x)
        {
            return false;
        }
        if (first.y != second.y)
        {
            return false;
        }
        if (first.z != second.z)
        {
            return false;
        }
        return true;
    }

    public int GetHashCode(float3 obj)
    {
        // Sums the components, then truncates toward zero: (1.2, 2.3, 0.4) sums to 3.9 and gives
        // 3.
        return (int)(obj.x + obj.y + obj.z);
    }
}
}
