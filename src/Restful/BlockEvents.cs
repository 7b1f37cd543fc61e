namespace MewCommon.Restful
{
    /// <summary>
    /// Carried by BlockVerifyDataHandler when a block has been verified.
    /// </summary>
    public class BlockVerifyData
    {
    }

    /// <summary>
    /// Carried by BlockTaskErrorHandler when a block task fails.
    /// </summary>
    public class BlockTaskError
    {
    }
}
