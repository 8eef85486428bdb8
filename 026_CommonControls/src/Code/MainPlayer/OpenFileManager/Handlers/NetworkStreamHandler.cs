/*
 * Claims any path that AXPlayerController.IsRealFilePath rejects as a network stream. It builds a
 * fresh network-stream AssetPackage, stores the path as that stream's Url and returns HANDLED.
 * Paths that pass the real-file check get SKIP, so later handlers can take them. Because
 * OpenFileManager lists this handler first, it sees each path before the file-based handlers do.
 */
using System;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.OpenFileManager.Handlers
{
    public class NetworkStreamHandler: BaseHandler
    {
        #region ================== 後設資料提供區域 ==================
        public override HandlerType Type => HandlerType.NetworkStream;
        public override bool ForOpeningAssets => true;
        #endregion //================== 後設資料提供區域 ==================

        #region ================== Methods ==================
        public override HandlerResult TryOpen(string filePath, ExtendedParams extParams = null, bool openDirectly = false)
        {
            var result = new HandlerResult();
            if (AXPlayerController.IsRealFilePath(filePath))
            {
                result.Status = HandlerResult.ReturnState.SKIP;
                return result;
            }

            var assetPackage = AssetPackage.GetNewAssetPackageFromNetworkStream();
            assetPackage.networkStream.Url = filePath;
            result.AssetPackage = assetPackage;
            result.Status = HandlerResult.ReturnState.HANDLED;

            return result;
        }
        #endregion //================== Methods ==================
    }
}
