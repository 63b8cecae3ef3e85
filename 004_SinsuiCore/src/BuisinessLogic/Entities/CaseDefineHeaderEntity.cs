namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// ケース定義エンティティヘッダー部分
    /// </summary>
    public class CaseDefineHeaderEntity
    {
    }
}
