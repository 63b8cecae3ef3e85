/*
 * Reads the structure of a NetCDF file through NcLib.NcConverter into a NetCdfLib Cdl entity, and
 * reads integer data slices and mesh codes from its variables. ReadNcInfo reads dimensions first,
 * then variables, then global attributes. The order matters: each variable's axes are found by
 * indexing the already built dimension list with the dimension id the library reports. Attribute
 * values are read by mapping the library's integer type code to VariableType and dispatching to
 * the matching typed getter. Global attributes go through the same getters with variable id -1.
 * ConsoleLog has an empty body, so none of the log lines go anywhere.
 */
using Progress;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SinsuiCore.Utility
{
    public class NetCdfUtil
    {
        /// <summary>
        /// -1 is the variable id NetCDF uses for global attributes, which lets GetAttrInt and
        /// GetAttrDouble serve both variable and global attributes.
        /// </summary>
        protected const int VAR_ID_GLOBAL = -1;

        /// <summary>
        /// NetCdf(nc)情報の取得
        /// </summary>
        /// <param name="ncPath"></param>
        /// <returns></returns>
        public static NetCdfLib.Entity.Cdl ReadNcInfo(string ncPath)
        {
            // nc stays null until construction succeeds. The finally block therefore closes the
            // converter whenever it was created, including when Open or the reading throws.
            NcLib.NcConverter nc = null;
            try
            {
                nc = new NcLib.NcConverter();
                nc.Open(ncPath);
                // The result is built before finally runs, so everything is read while the file is
                // still open.
                return ReadNcInfo(nc);
            }
            finally
            {
                if (nc != null) nc.Close();
            }
        }

        /// <summary>
        /// NetCdf(nc)情報の取得
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        public static NetCdfLib.Entity.Cdl ReadNcInfo(NcLib.NcConverter nc)
        {
            // This overload leaves opening and closing to the caller. Dimensions must be filled
            // before ReadNcVariables, which indexes that list to resolve each variable's axes.
            var cdl = new NetCdfLib.Entity.Cdl();

            // 次元読込
            cdl.Dimensions = ReadNcDimensions(nc);
            // 変数読込
            cdl.Variables = ReadNcVariables(nc, cdl.Dimensions);
            // グローバル属性読込
            cdl.GlobalAttributes = ReadGlobalAttributes(nc);

            return cdl;
        }

        #region "次元読込"

        /// <summary>
        /// 次元読込
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        public static List<NetCdfLib.Entity.CdlDimensions> ReadNcDimensions(NcLib.NcConverter nc)
        {
            // Dimension ids are taken as 0 to count-1, so each entry's list index equals its
            // dimension id, which GetDimension relies on.
            var dimensions = new List<NetCdfLib.Entity.CdlDimensions>();

            // 次元数の取得
            int dimCount = nc.InqDimCount();

            for (int id = 0; id < dimCount; id++)
            {
                var dim = ReadNcDimension(nc, id);
                dimensions.Add(dim);
            }

            return dimensions;
        }

        /// <summary>
        /// 次元読込
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.CdlDimensions ReadNcDimension(NcLib.NcConverter nc, int dimid)
        {
            // 次元名の取得
            string name = nc.InqDimName(dimid);
            // 次元サイズの取得
            int len = nc.InqDimLen(dimid);

            // Holds only name and length, so a variable's axis entries are the same objects stored
            // in the Cdl dimension list.
            var dim = new NetCdfLib.Entity.CdlDimensions(name, len);

            ConsoleLog(string.Format("[DIMENSIONS]id:{0}, name:{1}, len:{2}", dimid, name, len));

            return dim;
        }

        /// <summary>
        /// 次元情報の取得
        /// </summary>
        /// <param name="dimensions"></param>
        /// <param name="dimid"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.CdlDimensions GetDimension(List<NetCdfLib.Entity.CdlDimensions> dimensions, int dimid)
        {
            // Returns null only when dimid is past the end of the list. With 3 dimensions, dimid 2
            // gives index 3, which is not above Count, so dimensions[2] is returned. dimid 3 gives
            // index 4, so the result is null.
            int index = dimid + 1;
            if (dimensions.Count < index) return null;
            return dimensions[dimid];
        }

        #endregion

        #region "変数読込"

        /// <summary>
        /// 変数読込
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        public static List<NetCdfLib.Entity.CdlVariable> ReadNcVariables(NcLib.NcConverter nc, List<NetCdfLib.Entity.CdlDimensions> dimensions)
        {
            var variables = new List<NetCdfLib.Entity.CdlVariable>();

            // 変数数の取得
            int varCount = nc.InqVarCount();

            // Variable ids are read as 0 to count-1 in file order, so each list index matches the
            // id stored on the variable.
            for (int id = 0; id < varCount; id++)
            {
                var variable = ReadNcVariable(nc, id, dimensions);
                variables.Add(variable);
            }

            return variables;
        }

        /// <summary>
        /// 変数読込
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.CdlVariable ReadNcVariable(NcLib.NcConverter nc, int varid, List<NetCdfLib.Entity.CdlDimensions> dimensions)
        {
            // 変数名の取得
            string name = nc.InqVarName(varid);
            // 変数の型の取得
            NetCdfLib.Entity.VariableType type = InqVariableType(nc, varid);
            // 変数の軸数の取得
            int dimcount = nc.InqVarDimCount(varid);

            // The variable keeps its id and type, which ReadMeshCode later passes to ReadDataInt
            // to read its data.
            var variable = new NetCdfLib.Entity.CdlVariable(varid, type, name);

            ConsoleLog(string.Format("[VARIABLES]id:{0}, type:{1}, name:{2}, dimcount:{3}",
                varid, type, name, dimcount));

            // 変数の軸IDの取得
            List<NetCdfLib.Entity.CdlDimensions> dims = ReadNcVariableDimensions(nc, varid, dimcount, dimensions);
            // Axes keep the order the library reports for the variable, dimindex 0 first. Start
            // and count arrays passed to ReadDataInt for this variable follow this same order.
            variable.Dimensions = dims.ToArray();

            // 変数の属性値の取得
            ReadNcVariableAttributes(nc, varid, variable);

            return variable;
        }

        /// <summary>
        /// 変数の軸IDの取得
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        protected static List<NetCdfLib.Entity.CdlDimensions> ReadNcVariableDimensions(NcLib.NcConverter nc, int varid, int dimcount, List<NetCdfLib.Entity.CdlDimensions> dimensions)
        {
            var dims = new List<NetCdfLib.Entity.CdlDimensions>();
            // dimcount comes from InqVarDimCount, so a scalar variable gets an empty axis array.
            for (int d = 0; d < dimcount; d++)
            {
                var dim = ReadNcVariableDimension(nc, varid, d, dimensions);
                dims.Add(dim);
            }
            return dims;
        }

        /// <summary>
        /// 変数の軸IDの取得
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.CdlDimensions ReadNcVariableDimension(NcLib.NcConverter nc, int varid, int dimindex, List<NetCdfLib.Entity.CdlDimensions> dimensions)
        {
            // 変数の軸IDの取得
            int dimid = nc.InqVarDimIds(varid, dimindex);

            // 軸情報の取得
            var dimension = GetDimension(dimensions, dimid);

            ConsoleLog(string.Format("[VARIABLES-DIM]id:{0}, dim:{1}",
                varid, dimension.Name));

            return dimension;
        }

        /// <summary>
        /// 変数の属性値の取得
        /// </summary>
        /// <param name="varid"></param>
        /// <param name="variable"></param>
        protected static void ReadNcVariableAttributes(NcLib.NcConverter nc, int varid, NetCdfLib.Entity.CdlVariable variable)
        {
            // Attributes are visited by position from 0 to count-1. ReadNcVariableAttribute then
            // looks each one up by name for its type and value.
            int attcount = nc.InqVarAttCount(varid);
            for (int a = 0; a < attcount; a++)
            {
                ReadNcVariableAttribute(nc, varid, a, variable);
            }
        }

        /// <summary>
        /// 変数の属性値の取得
        /// </summary>
        /// <param name="nc"></param>
        /// <param name="varid"></param>
        /// <param name="attid"></param>
        /// <param name="variable"></param>
        protected static void ReadNcVariableAttribute(NcLib.NcConverter nc, int varid, int attid, NetCdfLib.Entity.CdlVariable variable)
        {
            // 属性名の取得
            string attname = nc.InqVarAttName(varid, attid);
            // 属性値の型の取得
            int nctype = nc.InqVarAttType(varid, attname);
            // The attribute's own type, not the variable's type, decides which typed getter reads
            // a numeric value.
            NetCdfLib.Entity.VariableType type = ToVariableType(nctype);

            // Only the names tested in this chain are stored on the variable. Any other attribute
            // is logged as skipped and ignored.
            if ("standard_name".Equals(attname))
            {
                variable.StandardName = nc.GetVarAttString(varid, attname);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, standard_name:{3}",
                    varid, attname, type, variable.StandardName));
            }
            else if ("long_name".Equals(attname))
            {
                variable.LongName = nc.GetVarAttString(varid, attname);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, long_name:{3}",
                    varid, attname, type, variable.LongName));
            }
            else if ("units".Equals(attname))
            {
                variable.Units = nc.GetVarAttString(varid, attname);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, units:{3}",
                    varid, attname, type, variable.Units));
            }
            else if ("add_offset".Equals(attname))
            {
                // add_offset and scale_factor keep both the attribute type and its value widened
                // to double. For example, a float scale_factor of 0.5 is stored as TypeFloat with
                // value 0.5.
                double value = GetAttrDouble(nc, varid, attname, type);
                variable.Offset = new NetCdfLib.Entity.CdlTypedValue(type, value);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, add_offset:{3}",
                    varid, attname, type, variable.Offset.Value));
            }
            else if ("scale_factor".Equals(attname))
            {
                double value = GetAttrDouble(nc, varid, attname, type);
                variable.Factor = new NetCdfLib.Entity.CdlTypedValue(type, value);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, scale_factor:{3}",
                    varid, attname, type, variable.Factor.Value));
            }
            else if ("valid_min".Equals(attname))
            {
                // valid_min, valid_max and _FillValue go through GetAttrInt. A float or double
                // value is truncated toward zero, so -9999.9 becomes -9999. A type with no case
                // there yields int.MaxValue.
                variable.ValidMin = GetAttrInt(nc, varid, attname, type);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, valid_min:{3}",
                    varid, attname, type, variable.ValidMin));
            }
            else if ("valid_max".Equals(attname))
            {
                variable.ValidMax = GetAttrInt(nc, varid, attname, type);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, valid_min:{3}",
                    varid, attname, type, variable.ValidMax));
            }
            else if ("_FillValue".Equals(attname))
            {
                variable.FillValue = GetAttrInt(nc, varid, attname, type);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, valid_min:{3}",
                    varid, attname, type, variable.FillValue));
            }
            else if ("flag_meanings".Equals(attname))
            {
                // flag_meanings is read as a single string, whatever the attribute's stored type.
                variable.FlagMeanings = nc.GetVarAttString(varid, attname);
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2}, flag_meanings:{3}",
                    varid, attname, type, variable.FlagMeanings));
            }
            else
            {
                ConsoleLog(string.Format("[VARIABLES-ATT]id:{0}, name:{1}, type:{2} SKIP!!",
                    varid, attname, type));
                return;
            }
        }

        /// <summary>
        /// 属性値をintで取得する
        /// </summary>
        /// <param name="nc"></param>
        /// <param name="varid"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected static int GetAttrInt(NcLib.NcConverter nc, int varid, string name, NetCdfLib.Entity.VariableType type)
        {
            // Byte, UByte, Short, UShort and Int widen to int without change. Char, String and
            // None fall to default and return int.MaxValue.
            switch(type)
            {
                case NetCdfLib.Entity.VariableType.TypeByte:
                    return nc.GetVarAttByte(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUByte:
                    return nc.GetVarAttUByte(varid, name);
                case NetCdfLib.Entity.VariableType.TypeShort:
                    return nc.GetVarAttShort(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUShort:
                    return nc.GetVarAttUShort(varid, name);
                case NetCdfLib.Entity.VariableType.TypeInt:
                    return nc.GetVarAttInt(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUInt:
                    // UInt, Int64 and UInt64 are narrowed to int with an explicit cast.
                    return (int)nc.GetVarAttUInt(varid, name);
                case NetCdfLib.Entity.VariableType.TypeInt64:
                    return (int)nc.GetVarAttInt64(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUInt64:
                    return (int)nc.GetVarAttUInt64(varid, name);
                case NetCdfLib.Entity.VariableType.TypeFloat:
                    // Float and double casts truncate toward zero, so 2.7 gives 2 and -1.5 gives
                    // -1.
                    return (int)nc.GetVarAttFloat(varid, name);
                case NetCdfLib.Entity.VariableType.TypeDouble:
                    return (int)nc.GetVarAttDouble(varid, name);
                default:
                    return int.MaxValue;
            }
        }

        /// <summary>
        /// 属性値をdoubleで取得する
        /// </summary>
        /// <param name="nc"></param>
        /// <param name="varid"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected static double GetAttrDouble(NcLib.NcConverter nc, int varid, string name, NetCdfLib.Entity.VariableType type)
        {
            // Every numeric type converts to double implicitly. Char, String and None return
            // double.MaxValue instead of throwing.
            switch (type)
            {
                case NetCdfLib.Entity.VariableType.TypeByte:
                    return nc.GetVarAttByte(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUByte:
                    return nc.GetVarAttUByte(varid, name);
                case NetCdfLib.Entity.VariableType.TypeShort:
                    return nc.GetVarAttShort(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUShort:
                    return nc.GetVarAttUShort(varid, name);
                case NetCdfLib.Entity.VariableType.TypeInt:
                    return nc.GetVarAttInt(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUInt:
                    return nc.GetVarAttUInt(varid, name);
                case NetCdfLib.Entity.VariableType.TypeInt64:
                    return nc.GetVarAttInt64(varid, name);
                case NetCdfLib.Entity.VariableType.TypeUInt64:
                    return nc.GetVarAttUInt64(varid, name);
                case NetCdfLib.Entity.VariableType.TypeFloat:
                    return nc.GetVarAttFloat(varid, name);
                case NetCdfLib.Entity.VariableType.TypeDouble:
                    return nc.GetVarAttDouble(varid, name);
                default:
                    return double.MaxValue;
            }
        }

        /// <summary>
        /// 変数の型の取得
        /// </summary>
        /// <param name="nc"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.VariableType InqVariableType(NcLib.NcConverter nc, int id)
        {
            // 変数の型の取得
            int nctype = nc.InqVarType(id);
            // Both variable types and attribute types pass through the same code mapping.
            return ToVariableType(nctype);
        }

        /// <summary>
        /// NetCDF4の型に変換する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.VariableType ToVariableType(int type)
        {
            // Maps the integer type codes returned by the file library to VariableType.
            NetCdfLib.Entity.VariableType nctype;

            // Codes 1 to 12 each have a case. Any other code maps to None, which IsStringType,
            // IsIntegerType and IsRealNumberType all reject and both attribute getters send to
            // their default branch.
            switch (type)
            {
                case 1: nctype = NetCdfLib.Entity.VariableType.TypeByte; break;
                case 2: nctype = NetCdfLib.Entity.VariableType.TypeChar; break;
                case 7: nctype = NetCdfLib.Entity.VariableType.TypeUByte; break;
                case 3: nctype = NetCdfLib.Entity.VariableType.TypeShort; break;
                case 4: nctype = NetCdfLib.Entity.VariableType.TypeInt; break;
                case 5: nctype = NetCdfLib.Entity.VariableType.TypeFloat; break;
                case 6: nctype = NetCdfLib.Entity.VariableType.TypeDouble; break;
                case 8: nctype = NetCdfLib.Entity.VariableType.TypeUShort; break;
                case 9: nctype = NetCdfLib.Entity.VariableType.TypeUInt; break;
                case 10: nctype = NetCdfLib.Entity.VariableType.TypeInt64; break;
                case 11: nctype = NetCdfLib.Entity.VariableType.TypeUInt64; break;
                case 12: nctype = NetCdfLib.Entity.VariableType.TypeString; break;
                default: nctype = NetCdfLib.Entity.VariableType.None; break;
            }
            return nctype;
        }

        #endregion

        #region "グローバル属性"

        /// <summary>
        /// グローバル属性の取得
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        protected static List<NetCdfLib.Entity.CdlGlobalAttribute> ReadGlobalAttributes(NcLib.NcConverter nc)
        {
            // Global attributes are read by id from 0 to count-1, so the list keeps file order.
            var globalAttributes = new List<NetCdfLib.Entity.CdlGlobalAttribute>();

            // 属性数の取得
            int attCount = nc.InqGlobalAttCount();

            for (int id = 0; id < attCount; id++)
            {
                var attribute = ReadGlobalAttribute(nc, id);
                globalAttributes.Add(attribute);
            }

            return globalAttributes;
        }

        /// <summary>
        /// グローバル属性の取得
        /// </summary>
        /// <param name="nc"></param>
        /// <returns></returns>
        protected static NetCdfLib.Entity.CdlGlobalAttribute ReadGlobalAttribute(NcLib.NcConverter nc, int attid)
        {
            // 属性名の取得
            string name = nc.InqGlobalAttName(attid);
            // 属性値の型の取得
            int nctype = nc.InqGlobalAttType(name);
            NetCdfLib.Entity.VariableType type = ToVariableType(nctype);

            // Created with only the name. Which of ValueStr, ValueInt or ValueDouble is set
            // depends on the type, and a type mapped to None leaves all three unset.
            var attribute = new NetCdfLib.Entity.CdlGlobalAttribute(name);

            // Char and String types are both read as a single string.
            if (IsStringType(type))
            {
                attribute.ValueStr = nc.GetGlobalAttString(name);
                ConsoleLog(string.Format("[GLOBAL ATTRIBUTES]id:{0}, name:{1}, type:{2}, att:{3}",
                    attid, name, nctype, attribute.ValueStr));
            }
            else if (IsIntegerType(type))
            {
                // VAR_ID_GLOBAL routes the shared getter to the file-level attribute of this name.
                attribute.ValueInt = GetAttrInt(nc, VAR_ID_GLOBAL, name, type);
                ConsoleLog(string.Format("[GLOBAL ATTRIBUTES]id:{0}, name:{1}, type:{2}, att:{3}",
                    attid, name, nctype, attribute.ValueInt));
            }
            else if (IsRealNumberType(type))
            {
                // Float and double global values are stored widened to double.
                attribute.ValueDouble = GetAttrDouble(nc, VAR_ID_GLOBAL, name, type);
                ConsoleLog(string.Format("[GLOBAL ATTRIBUTES]id:{0}, name:{1}, type:{2}, att:{3}",
                    attid, name, nctype, attribute.ValueDouble));
            }

            return attribute;
        }

        /// <summary>
        /// NetCDFの型が整数型か確認する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsIntegerType(NetCdfLib.Entity.VariableType type)
        {
            // TypeChar is not counted as an integer. IsStringType claims it, so character
            // attributes are read as strings.
            switch(type)
            {
                case NetCdfLib.Entity.VariableType.TypeByte:
                case NetCdfLib.Entity.VariableType.TypeUByte:
                case NetCdfLib.Entity.VariableType.TypeShort:
                case NetCdfLib.Entity.VariableType.TypeUShort:
                case NetCdfLib.Entity.VariableType.TypeInt:
                case NetCdfLib.Entity.VariableType.TypeUInt:
                case NetCdfLib.Entity.VariableType.TypeInt64:
                case NetCdfLib.Entity.VariableType.TypeUInt64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// NetCDFの型が実数型か確認する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsRealNumberType(NetCdfLib.Entity.VariableType type)
        {
            // Only TypeFloat and TypeDouble count as real numbers. Integer types go to
            // IsIntegerType.
            if (type == NetCdfLib.Entity.VariableType.TypeFloat || type == NetCdfLib.Entity.VariableType.TypeDouble) return true;
            return false;
        }

        /// <summary>
        /// NetCDFの型が文字列型か確認する
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsStringType(NetCdfLib.Entity.VariableType type)
        {
            // TypeChar and TypeString are the two types read as text.
            if (type == NetCdfLib.Entity.VariableType.TypeChar ||
                type == NetCdfLib.Entity.VariableType.TypeString) return true;
            return false;
        }

        #endregion

        #region "データ読込"

        /// <summary>
        /// 任意の型で一部のデータを読込
        /// </summary>
        /// <param name="nc"></param>
        /// <param name="varid"></param>
        /// <param name="type"></param>
        /// <param name="startset"></param>
        /// <param name="countset"></param>
        /// <returns></returns>
        public static int[] ReadDataInt(NcLib.NcConverter nc, int varid, NetCdfLib.Entity.VariableType type, int[] startset, int[] countset)
        {
            // startset and countset give, for each axis in the variable's order, the first index
            // and the number of elements to read. Every returned element is converted to int.
            switch (type)
            {
                case NetCdfLib.Entity.VariableType.TypeByte:
                    return nc.GetVaraByte(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeUByte:
                    return nc.GetVaraUByte(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeShort:
                    return nc.GetVaraShort(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeUShort:
                    return nc.GetVaraUShort(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeInt:
                    // The int array from GetVaraInt is returned as is, without a Select step.
                    return nc.GetVaraInt(varid, startset, countset);
                case NetCdfLib.Entity.VariableType.TypeUInt:
                    return nc.GetVaraUInt(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeInt64:
                    return nc.GetVaraInt64(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeUInt64:
                    return nc.GetVaraUInt64(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeFloat:
                    // Float and double data are cast element by element, truncating toward zero.
                    return nc.GetVaraFloat(varid, startset, countset).Select(v => (int)v).ToArray();
                case NetCdfLib.Entity.VariableType.TypeDouble:
                    return nc.GetVaraDouble(varid, startset, countset).Select(v => (int)v).ToArray();
                default:
                    // Char, String and None have no conversion, so the caller receives null.
                    return null;
            }
        }

        public static MeshLib.Entity.MeshEntity[] ReadMeshCode(NcLib.NcConverter nc, NetCdfLib.Entity.CdlVariable variable, int startX, int startY, int countX, int countY)
        {
            // Treats the variable as having three axes: a selector, then Y, then X. This first
            // read takes selector 0 over a countY by countX block starting at (startY, startX).
            int[] startset = new int[] { 0, startY, startX };
            int[] countset = new int[] { 1, countY, countX };

            int[] cdy1 = ReadDataInt(nc, variable.Id, variable.Type, startset, countset);
            // Only the selector index changes to 1. countset is reused, so cdy1 and cdx1 have
            // equal lengths and matching grid positions.
            startset = new int[] { 1, startY, startX };
            int[] cdx1 = ReadDataInt(nc, variable.Id, variable.Type, startset, countset);

            var meshes = new List<MeshLib.Entity.MeshEntity>();

            // Loops over the cdy1 length and indexes cdx1 at the same position, pairing the two
            // values for each cell.
            for (int g = 0; g < cdy1.Length; g++)
            {
                var m = new MeshLib.Entity.MeshEntity();
                // Joins the two decimal numbers with no separator or padding, so 12 and 34 give
                // "1234".
                m.MeshCode = string.Format("{0}{1}", cdy1[g], cdx1[g]);
                // 座標系メッシュの場合は座標情報がセットされる
                SetCoordinate(m);
                meshes.Add(m);
            }

            return meshes.ToArray();
        }
        #endregion

        /// <summary>
        /// 属性値の判定
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsEffectiveValue(int value, NetCdfLib.Entity.CdlVariable variable)
        {
            // 属性値判定
            //  欠損値(_FillValue)は除外する
            if (value == variable.FillValue) return false;

            // Any value other than FillValue counts as effective. ValidMin and ValidMax are not
            // checked here.
            return true;
        }

        /// <summary>
        /// メッシュの座標情報をセットする
        /// </summary>
        /// <param name="mesh"></param>
        protected static void SetCoordinate(MeshLib.Entity.MeshEntity mesh)
        {
            //3次メッシュの矩型から指定した１次メッシュの矩型までの座標差
            //あとはメッシュコードから左下の座標を求める。

            double wlon, slat;
            int ds;

            // Mesh2Lonlat returns the west longitude, the south latitude and a divisor ds for the
            // code.
            MeshLib.MeshUtility.Mesh2Lonlat(mesh.MeshCode, out wlon, out slat, out ds);
            // Cell width and height are the _3meshWidth and _3meshHeight values divided by ds, so
            // ds 2 halves both.
            double xCnt = MeshLib.MeshUtility._3meshWidth / ds;
            double yCnt = MeshLib.MeshUtility._3meshHeight / ds;

            // Corners run counterclockwise from the south-west: P1 south-west, P2 south-east, P3
            // north-east, P4 north-west.
            mesh.P1Coordinate = new MeshLib.Entity.CoordinateEntity(wlon, slat);
            mesh.P2Coordinate = new MeshLib.Entity.CoordinateEntity(wlon + xCnt, slat);
            mesh.P3Coordinate = new MeshLib.Entity.CoordinateEntity(wlon + xCnt, slat + yCnt);
            mesh.P4Coordinate = new MeshLib.Entity.CoordinateEntity(wlon, slat + yCnt);
        }

        /// <summary>
        /// Empty body. Callers still run string.Format to build each message, but the text is
        /// discarded.
        /// </summary>
        protected static void ConsoleLog(string log)
        {
        }
    }
}
