/*
 * Opens a path as an asset by handing it to AppleReferenceParser.Load, and reports itself as an
 * asset-opening handler. A null result from the parser becomes SKIP, so OpenFileManager moves on
 * to the next handler. Otherwise the loaded package is returned with HANDLED. The extended
 * parameters and the open-directly flag are not used.
 */
using System;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class AppleReferenceHandler : BaseHandler
    {
        #region ================== 後設資料提供區域 ==================
        public override HandlerType Type => HandlerType.AppleReference;
        public override bool ForOpeningAssets => true;
        #endregion //================== 後設資料提供區域 ==================

        #region ================== Methods ==================
        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var result = new HandlerResult();

            var ref_asset = CommonControls.Code.AppleReference.AppleReferenceParser.Load(filePath);
            if (ref_asset == null)
            {
                result.Status = HandlerResult.ReturnState.SKIP;
                return result;
            }
            result.AssetPackage = ref_asset;
            result.Status = HandlerResult.ReturnState.HANDLED;


            return result;
        }
        #endregion //================== Methods ==================
    }
}
