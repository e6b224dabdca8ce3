/// <summary>
/// Marks an enum field as a set of flags of the given enum type.
/// </summary>
public class BitMaskAttribute : System.Attribute
{
    public System.Type propType;

    public BitMaskAttribute(System.Type enumType)
    {
        propType = enumType;
    }
}
