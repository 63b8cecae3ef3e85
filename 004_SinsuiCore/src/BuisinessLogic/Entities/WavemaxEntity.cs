/*
 * Extends MeshEntity with a BreakTime that holds DateTime.MinValue until it is assigned.
 */
using MeshLib.Entity;
using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
    public class WavemaxEntity : MeshEntity
    {
        /// <summary>
        /// 計算終了時刻
        /// </summary>
        public DateTime BreakTime { get; set; } = DateTime.MinValue;
    }
}
