using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Caseファイル定義エンティティ
    /// </summary>
    public class CaseDefineEntity
    {
        /// <summary>
        /// Caseファイルのヘッダー情報
        /// </summary>
        public CaseDefineHeaderEntity Header { get; set; }

        /// <summary>
        /// Caseファイルのケース情報(1行分のデータ)
        /// </summary>
        public List<CaseEntity> Cases { get; set; } = new List<CaseEntity>();
    }
}
