namespace Common
{
    /// <summary>
    /// Shared enums; OrderStateEnum.cs imports this type, and nothing in it is used yet.
    /// </summary>
    public static class CommonEnums
    {
    }
}
