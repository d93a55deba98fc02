/*
 * Keeps an int in memory shifted by a random per-instance offset, so the raw field never holds the
 * plain number. Every read subtracts the offset back out.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct SafeInt
{
    private int offset;
    private int value;
        
    
    public SafeInt(int newValue = 0)
    {
       
        // Integer Random.Range excludes its upper bound, so the offset lies in -10000 to 9999.
        // Example: newValue 50 with offset -300 stores -250.
        offset = UnityEngine.Random.Range(-10000, 10000) ;
        value = newValue + offset;       

    }


    public int GetValue()
    {
       return  value - offset;
    }

    public  void Setvalue(int newValue)
    {      
       
        value = newValue + offset;
    }

    //reset value to 0. prevent bruteForce (even if the offset change at each instance)
    public void Dispose()
    {
        // After this call GetValue returns 0, which is also the state of default(SafeInt).
        offset = 0;
        value = 0;
    }

    public void AddValue(int add)
    {        
       // The offset is unchanged, so adding to the stored sum shifts the decoded value by the same
       // amount.
       this.value += add;
    }
    //operators
    
    public override string ToString()
    {
        return this.GetValue().ToString();
    }

    public static SafeInt operator +(SafeInt f1, SafeInt f2)
    {
        // Each result gets a fresh random offset through the constructor.
        return new SafeInt(f1.GetValue() + f2.GetValue());
    }

    public static SafeInt operator -(SafeInt f1, SafeInt f2)
    {
        return new SafeInt(f1.GetValue() - f2.GetValue());
    }


    /////////////////////////////////////////
    /// SafeInt  operator X
    /// 
    
    public static bool operator< (SafeInt valueA, int valueB)
    {
        return valueA.GetValue() < valueB;
    }

    public static bool operator> (SafeInt valueA, int valueB)
    {
        return valueA.GetValue() > valueB;
    }


    public static bool operator <=(SafeInt valueA, int valueB)
    {
        return valueA.GetValue() <= valueB;
    }

    public static bool operator >=(SafeInt valueA, int valueB)
    {
        return valueA.GetValue() >= valueB;
    }
    public static explicit operator int(SafeInt value)  // explicit conversion
    {
        return value.GetValue();
    }

    

}
