/*
 * Extends the shared case header with a course name and mark, a typhoon attribute, and where and
 * when landing occurs. Landing is given as a coordinate, an integer pressure and a time.
 */
using System;
using System.CodeDom;
using MeshLib.Entity;
using SinsuiCore.Attribute;

namespace SinsuiCore.BuisinessLogic.Entities
{
    public class CaseDefineHeaderTakashioEntity : CaseDefineHeaderEntity
    {
        public string CourseName { get; set; }
        public string CourseMark { get; set; }
        public TyphoonAttribute Attribute { get; set; }
        public CoordinateEntity LandingCoordinate { get; set; }
        public int LandingPressure { get; set; }
        public DateTime LandingTime { get; set; }
    }
}
