/*
 * Base for batching controllers that makes VcpBatchingResource their localization resource on
 * construction.
 */
using Ixtetor.Vcp.AspNetCore.Mvc;
using Ixtetor.Vcp.Batching.Localization;

namespace Ixtetor.Vcp.Batching;

public abstract class BatchingController : VcpControllerBase
{
    protected BatchingController()
    {
        LocalizationResource = typeof(VcpBatchingResource);
    }
}
