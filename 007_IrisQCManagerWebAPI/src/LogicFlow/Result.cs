using System.Collections.Generic;

namespace IrisQCManagerWebAPI.LogicFlow
{
    /// <summary>
    /// 処理結果
    /// </summary>
    public class ResultError
    {
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// エラーコード
        /// </summary>
        public int error_code { get; set; }
    }

    /// <summary>
    /// 処理結果
    /// </summary>
    public class Result<TError>
    {
        /// <summary>
        /// 成功したか
        /// </summary>
        public bool success;

        /// <summary>
        /// エラー一覧
        /// </summary>
        public List<TError> errors;

    }
}
