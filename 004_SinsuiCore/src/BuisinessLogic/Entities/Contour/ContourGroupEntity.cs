/*
 * Groups contour items under one shared value: GroupValue holds the group's value and Items holds
 * its ContourItemEntity entries, which start as an empty list.
 */
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Entities.Contour
{
    /// <summary>
    /// 等高線グループ
    /// </summary>
    public class ContourGroupEntity
    {
        #region プロパティ

        /// <summary>
        /// 等高線グループ値
        /// </summary>
        public double GroupValue { get; set; }

        /// <summary>
        /// 等高線アイテムセット
        /// </summary>
        public List<ContourItemEntity> Items { get; set; } = new List<ContourItemEntity>();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContourGroupEntity() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContourGroupEntity(double val, List<ContourItemEntity> items)
            : this()
        {
            this.GroupValue = val;
            // The given list is stored by reference in place of the empty default, so passing null
            // leaves Items null.
            this.Items = items;
        }

        #endregion
    }
}
