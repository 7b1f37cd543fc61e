using MewCommon.Restful;

namespace MewCommon.Entity
{
    /// <summary>
    /// Callbacks for block verification results and block task errors.
    /// </summary>
    public delegate void BlockVerifyDataHandler(BlockVerifyData blockVerifyData);

    public delegate void BlockTaskErrorHandler(BlockTaskError blockTaskError);
}
