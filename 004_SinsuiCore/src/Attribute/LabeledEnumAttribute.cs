using System;

namespace SinsuiCore.Attribute
{
    /// <summary>
    /// 列挙値に表示用ラベルを付与する属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class LabeledEnumAttribute : System.Attribute
    {
        /// <summary>
        /// ラベル
        /// </summary>
        private string Label;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="label">ラベル</param>
        public LabeledEnumAttribute(string label)
        {
            // Stores the display label for one enum field, as used on the SymbolMark values.
            Label = label;
        }
    }
}
