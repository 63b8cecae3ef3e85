using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Caseファイルのヘッダー情報（小水）
    /// </summary>
    public class CaseDefineHeaderKozuiEntity : CaseDefineHeaderEntity
    {
        #region プロパティ

        /// <summary>
        /// 基準位置（小水）
        /// </summary>
        public CoordinateEntity Coordinate { get; set; }

        /// <summary>
        /// 記号番号（小水）
        /// </summary>
        public SymbolMark SymbolMarkNo { get; set; } = SymbolMark.Cross;

        #endregion
    }
}
