/*
 * Writes a point, polyline or polygon shapefile set under one base path: a .SHP geometry file, a
 * .SHX index, a .DBF attribute table and a .PRJ projection text. After construction, ShapeFileOpen
 * creates the four streams, and InitDbf lays out the attribute fields and moves the DBF stream
 * past the space its header will take. Each shape is then written with a WriteShpData overload and
 * with WriteDbfData. The WriteShpData overload appends the record, widens the shared bounding box
 * and queues an SHX entry; WriteDbfData appends the attribute row and counts it in ObjCount.
 * WritePolygon does both steps for a polygon. Terminate then fills in the SHP and DBF headers from
 * the final sizes, box and count, writes the queued SHX entries with their header and the PRJ
 * text, after which ShapeFileClose closes the streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace SinsuiCore.Converter
{
    /// <summary>
    /// Holds the open streams and the header, index and field state that the per-shape writes build
    /// up and Terminate later turns into headers, so one instance produces one shapefile set.
    /// </summary>
    class ShapefileWriter
    {
        /// <summary>
        /// Checked by every WriteShpData overload, which refuses a shape of another kind, and
        /// stored as an int in the SHP and SHX headers and at the start of each record's content.
        /// </summary>
        public ShapeTypes ShapeType { get; set; }
        public string OutputFileName { get; set; }
        /// <summary>
        /// Set only on the paths that return -1; a later successful call does not clear it.
        /// </summary>
        public string ErrorMessage { get; private set; } = "";
        /// <summary>
        /// Read by InitDbf and WriteDbfHeader; its FieldName, FieldType, FieldLength and
        /// DecimalLength lists are indexed together, one entry per attribute field, so they need
        /// the same length.
        /// </summary>
        public dbfSetting DbfSetting { get; set; }
        /// <summary>
        /// Raised by one on each WriteDbfData call and written by WriteDbfHeader as the DBF record
        /// count, so it matches the rows written only if every row went through WriteDbfData.
        /// </summary>
        public int ObjCount { get; set; }

        /// <summary>
        /// Field names and attribute values are encoded with code page 932, so one character may
        /// take more than one byte, and the 10-byte name limit and the field widths count encoded
        /// bytes, not characters.
        /// </summary>
        private static Encoding DbfEnc = Encoding.GetEncoding(932);
        /// <summary>
        /// The projection text is encoded with the same code page as the DBF.
        /// </summary>
        private static Encoding PrjEnc = Encoding.GetEncoding(932);

        /// <summary>
        /// Every other constructor chains down to this one, so init always runs.
        /// </summary>
        public ShapefileWriter() {
            init();
        }
        /// <summary>
        /// Chains through the two-argument and one-argument constructors, which set ShapeType and
        /// OutputFileName, then stores the DBF settings.
        /// </summary>
        public ShapefileWriter(string outputfile, ShapeTypes shapeType, dbfSetting ds) : this(outputfile,shapeType) {
            this.DbfSetting = ds;
        }
        public ShapefileWriter(string outputfile, ShapeTypes shapeType):this(outputfile) {
            this.ShapeType = shapeType;
        }
        public ShapefileWriter(string outputfile):this() {
            this.OutputFileName = outputfile;
        }

        private void init()
        {
            // File code and version are the fixed values a shapefile header carries; HedderWrite
            // writes the code big-endian and the version little-endian.
            this.shphed.FileCode = 9994;
            this.shphed.Version = 1000;
            // Record numbers start at 1 and rise by one for each shape record written; this
            // replaces the field initializer's 0.
            this.recordno = 1;
        }

        public void ShapeFileOpen()
        {
            // Extensions are appended in upper case to the base name, and FileMode.Create replaces
            // any existing file of that name; the streams stay open until ShapeFileClose.
            fsshp = new FileStream(this.OutputFileName + ".SHP", FileMode.Create, FileAccess.Write);
            fsshx = new FileStream(this.OutputFileName + ".SHX", FileMode.Create, FileAccess.Write);
            fsdbf = new FileStream(this.OutputFileName + ".DBF", FileMode.Create, FileAccess.Write);
            fsprj = new FileStream(this.OutputFileName + ".PRJ", FileMode.Create, FileAccess.Write);
        }
        /// <summary>
        /// Lists only the files whose streams ShapeFileOpen created and that still exist on disk,
        /// in SHP, SHX, DBF, PRJ order; before ShapeFileOpen the list is empty.
        /// </summary>
        public List<string> GetShapeFiles()
        {
            List<string> files = new List<string>();
            if (this.fsshp != null && File.Exists(this.fsshp.Name))
            {
                files.Add(this.fsshp.Name);
            }
            if (this.fsshx != null && File.Exists(this.fsshx.Name))
            {
                files.Add(this.fsshx.Name);
            }
            if (this.fsdbf != null && File.Exists(this.fsdbf.Name))
            {
                files.Add(this.fsdbf.Name);
            }
            if (this.fsprj != null && File.Exists(this.fsprj.Name))
            {
                files.Add(this.fsprj.Name);
            }
            return files;
        }
        public void ShapeFileClose()
        {
            // Needs ShapeFileOpen first, since the streams are null until then, and belongs after
            // Terminate so the headers written last are part of the closed files.
            fsshp.Close();
            fsshx.Close();
            fsdbf.Close();
            fsprj.Close();
        }

        public int WriteShpHeader()
        {
            // Reads the length from the end of the SHP stream, so it has to run after the last
            // record is written, as Terminate does.
            int res = this.HedderWrite(fsshp);
            return res;
        }
        public int WriteShxHeader() {
            // Called by Terminate after WriteShxData so the length covers the index entries; with
            // two records the SHX ends at 100 + 2 × 8 = 116 bytes, giving a length of 58.
            int res = this.HedderWrite(fsshx);
            return res;
        }

        /// <summary>
        /// Builds the 100-byte main header shared by the SHP and SHX files and writes it at offset
        /// 0 of the given stream, then returns the stream to where it was so later writes keep
        /// appending. Returns 100, or -1 with ErrorMessage set when the stream is still empty.
        /// </summary>
        public int HedderWrite(FileStream fs)
        {
            byte[] sendbyte = new byte[100];
            int pos = 0;

            // The current position is kept so it can be restored once the header has been written
            // at the front.
            long posbk = fs.Position;
            fs.Seek(0, SeekOrigin.End);

            #region Limit
            // The file length is counted in 16-bit words, the end position halved: an SHP with the
            // 100-byte header and two 28-byte point records ends at byte 156 and gives 78.
            shphed.FileLength  = (uint)fs.Position / 2;
            // An empty stream means not even the space reserved before the first record exists, so
            // no header is written.
            if (shphed.FileLength == 0)
            {
                this.ErrorMessage = "データがありません。";
                return (-1);
            }
            #endregion

            #region BlockCopy

            //File Code
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.FileCode), EndianConverter.Endian.Big), 0, sendbyte, pos, 4);
            // The code and length go big-endian and every later value little-endian; the five
            // unused words after the code stay zero because the array starts zeroed.
            pos += 4;

            //未使用
            pos += 4 * 5;

            //FileLength
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.FileLength), EndianConverter.Endian.Big), 0, sendbyte, pos, 4);
            pos += 4;

            //Version
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Version), EndianConverter.Endian.Little), 0, sendbyte, pos, 4);
            pos += 4;

            //Shape型
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes((int)ShapeType), EndianConverter.Endian.Little), 0, sendbyte, pos, 4);
            pos += 4;

            //Xmin
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Xmin), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Ymin
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Ymin), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Xmax
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Xmax), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Ymax
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Ymax), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Zmin
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Zmin), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Zmax
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Zmin), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Mmin
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Mmax), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;
            //Mmax
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(shphed.Mmax), EndianConverter.Endian.Little), 0, sendbyte, pos, 8);
            pos += 8;

            #endregion

            #region  fs Write

            // Seeking to the start overwrites the 100 bytes that the record writers skipped, and
            // the saved position is restored afterwards.
            fs.Seek(0, SeekOrigin.Begin);
            fs.Write(sendbyte, 0, sendbyte.Length);
            fs.Seek(posbk, SeekOrigin.Begin);
            #endregion
            return sendbyte.Length;
        }

        /// <summary>
        /// Writes one point record; it returns -1 unless ShapeType is Point, and otherwise returns
        /// the record's byte count, 28 for a point.
        /// </summary>
        public int WriteShpData(ShapePoint sp)
        {
            // シェープタイプチェック
            if (ShapeType != ShapeTypes.Point) {
                this.ErrorMessage = "シェープタイプが異なります。";
                return (-1);
            }

            // The first record is placed at byte 100, leaving room for the header that HedderWrite
            // fills in during Terminate.
            if (fsshp.Position < 100) {
                this.fsshp.Seek(100, SeekOrigin.Begin);
            }
            shpPoint pt = new shpPoint();
            pt.RecordNo = recordno;
            pt.X = sp.Point.X;
            pt.Y = sp.Point.Y;
            // The content is 20 bytes (shape type plus X and Y), stored as 10 words; the 8-byte
            // record header is not counted.
            pt.ContentsLength = getdatasize(pt) / 2;

            // With points, the header bounding box is widened to take in each point, in the same
            // way as for lines and polygons.
            if (sp.Point.X < shphed.Xmin || 0 == shphed.Xmin) { shphed.Xmin = sp.Point.X; }
            if (shphed.Xmax < sp.Point.X || 0 == shphed.Xmax) { shphed.Xmax = sp.Point.X; }
            if (sp.Point.Y < shphed.Ymin || 0 == shphed.Ymin) { shphed.Ymin = sp.Point.Y; }
            if (shphed.Ymax < sp.Point.Y || 0 == shphed.Ymax) { shphed.Ymax = sp.Point.Y; }

            // The record is the big-endian number and length followed by the type, X and Y in
            // little-endian order.
            byte[] bytes = shp2bytes(pt);

            // The position is taken before writing because the SHX entry records where this record
            // starts.
            long currentpos = this.fsshp.Position;

            fsshp.Write(bytes, 0, bytes.Length);

            // The SHX offset is the start in 16-bit words: the first record at byte 100 gets 50,
            // and a second point at byte 128 gets 64.
            shxdata.Add(new shxData() { Offset = (int)currentpos / 2, ContentsLength = pt.ContentsLength });

            this.recordno++;
            return bytes.Length;
        }

        /// <summary>
        /// Content size in bytes for a point record: 4 for the shape type and 16 for X and Y.
        /// </summary>
        private int getdatasize(shpPoint p)
        {
            int recsize = 0;
            return recsize = 4 + 16;
        }

        private byte[] shp2bytes(shpPoint p)
        {
            // Record size is the 8-byte record header plus the content length converted back from
            // words to bytes.
            int recbyte = 8 + p.ContentsLength * 2;
            int pos = 0;
            byte[] bytes = new byte[recbyte];
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(p.RecordNo), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(p.ContentsLength), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes((int)this.ShapeType), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(p.X), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(p.Y), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;

            return bytes;
        }

        /// <summary>
        /// Writes a single-part polyline from all of spl's points, returning the record's byte
        /// count, or -1 with ErrorMessage set unless ShapeType is Polyline.
        /// </summary>
        public long WriteShpData(ShapePolyLine spl)
        {
            if (ShapeType != ShapeTypes.Polyline)
            {
                this.ErrorMessage = "シェープタイプが異なります。";
                return (-1);
            }

            if (fsshp.Position < 100) {
                this.fsshp.Seek(100, SeekOrigin.Begin);
            }

            shpPolyLine pl = new shpPolyLine();
            pl.RecordNo = this.recordno;
            foreach (var pt in spl.Points)
            {
                // Both the record's own box and the file-wide box in shphed are widened point by
                // point; a bound still at 0 counts as unset, so the first point always replaces it
                // and later points only when they lie outside.
                if (pt.X < pl.Xmin || 0 == pl.Xmin) { pl.Xmin = pt.X; }
                if (pl.Xmax < pt.X || 0 == pl.Xmax){ pl.Xmax =  pt.X; }
                if (pt.Y < pl.Ymin || 0 == pl.Ymin) { pl.Ymin = pt.Y; }
                if (pl.Ymax < pt.Y || 0 == pl.Ymax) { pl.Ymax = pt.Y; }
                if (pt.X < shphed.Xmin || 0 == shphed.Xmin) { shphed.Xmin = pt.X; }
                if (shphed.Xmax < pt.X || 0 == shphed.Xmax) { shphed.Xmax = pt.X; }
                if (pt.Y < shphed.Ymin || 0 == shphed.Ymin) { shphed.Ymin = pt.Y; }
                if (shphed.Ymax < pt.Y || 0 == shphed.Ymax) { shphed.Ymax = pt.Y; }
            }
            // All points go into one part that starts at index 0, so Parts always holds a single
            // 0.
            pl.NumParts = 1;
            pl.NumPoints = spl.Points.Count;
            pl.Parts = new List<int>();
            pl.Parts.Add(0);
            pl.Points = spl.Points;
            // Three points in one part give 4 + 32 + 8 + 4 + 3 × 16 = 96 content bytes, a
            // ContentsLength of 48 and a 104-byte record.
            pl.ContentsLength = this.getdatasize(pl) / 2;

            byte[] bytes = shp2bytes(pl);

            long currentpos = this.fsshp.Position;

            fsshp.Write(bytes, 0, bytes.Length);

            // The queued entry holds this record's start offset and content length, both in 16-bit
            // words, and is written out only by WriteShxData.
            shxdata.Add(new shxData());
            shxdata.Last().Offset = (int)currentpos / 2;
            shxdata.Last().ContentsLength = pl.ContentsLength;

            this.recordno++;
            return bytes.Length;
        }

        /// <summary>
        /// Lays out the polyline record: number and length big-endian, then the type, box, part
        /// count and point count little-endian, then each part start index, then each X,Y pair in
        /// order.
        /// </summary>
        private byte[] shp2bytes(shpPolyLine pl)
        {
            int recbyte = 8 + pl.ContentsLength * 2;
            int pos = 0;
            byte[] bytes = new byte[recbyte];
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.RecordNo), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.ContentsLength), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes((int)this.ShapeType), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.Xmin), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.Ymin), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.Xmax), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.Ymax), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.NumParts), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(pl.NumPoints), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            
            foreach (var partindex in pl.Parts)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(partindex), 0, bytes, pos, 4); pos += 4;
            }
            foreach (var pt in pl.Points)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(pt.X), 0, bytes, pos, 8); pos += 8;
                Buffer.BlockCopy(BitConverter.GetBytes(pt.Y), 0, bytes, pos, 8); pos += 8;
            }

            return bytes;
        }

        /// <summary>
        /// Content bytes: 4 for the type, 32 for the box, 8 for the two counts, 4 per part index
        /// and 16 per point.
        /// </summary>
        private int getdatasize(shpPolyLine pl)
        {
            int recsize = 0;
            return recsize = 4 + 32 + 8 + 4 * pl.Parts.Count + pl.NumPoints * 8 * 2;//部分、点
        }

        /// <summary>
        /// Finishes the set after the last shape: the SHP header first, then the DBF header from
        /// ObjCount, then the SHX entries followed by their header, then the PRJ. Returns -1 only
        /// when WriteShxData reports -1, otherwise 0.
        /// </summary>
        public int Terminate()
        {
            WriteShpHeader();
            WriteDbfHeader();
            if (-1 == WriteShxData())
            {
                return (-1);
            }
            // The SHX header comes after the entries because its length is read from the end of
            // the stream.
            WriteShxHeader();
            WritePrj();
            return 0;
        }
        /// <summary>
        /// Writes a polygon's geometry and its attribute row together, so SHP records and DBF rows
        /// stay in step; when the geometry is refused no DBF row is written. Returns 0 or -1.
        /// </summary>
        public int WritePolygon(ShapePolyGon polygon) {
            // 開始点と終了点が一致しているか
            dPoint first = polygon.Points.First();
            dPoint last = polygon.Points.Last();
            // A ring whose last point differs from its first, by dPoint's Equals, is closed by
            // appending the first point to the passed object's own list, so a square given as 4
            // corners is written with 5 points; an empty list makes First() throw.
            if (!first.Equals(last))
            {
                polygon.Points.Add(first);
            }
            if (-1 == WriteShpData(polygon))
            {
                return -1;
            }
            if (-1 == WriteDbfData(polygon))
            {
                return -1;
            }
            return 0; 
        }
        /// <summary>
        /// Same steps as the polyline overload, for ShapeType Polygon; this overload writes the
        /// points as given and does not close the ring, which WritePolygon does before calling it.
        /// </summary>
        public long WriteShpData(ShapePolyGon spg)
        {
            if (ShapeType != ShapeTypes.Polygon)
            {
                this.ErrorMessage = "シェープタイプが異なります。";
                return (-1);
            }

            if (fsshp.Position < 100)
            {
                this.fsshp.Seek(100, SeekOrigin.Begin);
            }

            shpPolyGon pg = new shpPolyGon();
            pg.RecordNo = this.recordno;
            foreach (var pt in spg.Points)
            {
                if (pt.X < pg.Xmin || 0 == pg.Xmin) { pg.Xmin = pt.X; }
                if (pg.Xmax < pt.X || 0 == pg.Xmax) { pg.Xmax = pt.X; }
                if (pt.Y < pg.Ymin || 0 == pg.Ymin) { pg.Ymin = pt.Y; }
                if (pg.Ymax < pt.Y || 0 == pg.Ymax) { pg.Ymax = pt.Y; }
                if (pt.X < shphed.Xmin || 0 == shphed.Xmin) { shphed.Xmin = pt.X; }
                if (shphed.Xmax < pt.X || 0 == shphed.Xmax) { shphed.Xmax = pt.X; }
                if (pt.Y < shphed.Ymin || 0 == shphed.Ymin) { shphed.Ymin = pt.Y; }
                if (shphed.Ymax < pt.Y || 0 == shphed.Ymax) { shphed.Ymax = pt.Y; }
            }
            pg.NumParts = 1;
            pg.NumPoints = spg.Points.Count;
            pg.Parts = new List<int>();
            pg.Parts.Add(0);
            pg.Points = spg.Points;
            // A closed square of 5 points gives 4 + 32 + 8 + 4 + 5 × 16 = 128 content bytes, 64
            // words, and a 136-byte record.
            pg.ContentsLength = this.getdatasize(pg) / 2;

            byte[] bytes = shp2bytes(pg);

            long currentpos = this.fsshp.Position;

            fsshp.Write(bytes, 0, bytes.Length);

            // With one 136-byte polygon already written after the header, the next record starts
            // at byte 236 and gets offset 118.
            shxdata.Add(new shxData());
            shxdata.Last().Offset = (int)currentpos / 2;
            shxdata.Last().ContentsLength = pg.ContentsLength;

            this.recordno++;
            return bytes.Length;
        }

        /// <summary>
        /// Same layout as the polyline record; only the shape type value taken from ShapeType
        /// differs.
        /// </summary>
        private byte[] shp2bytes(shpPolyGon plg)
        {
            int recbyte = 8 + plg.ContentsLength * 2;
            int pos = 0;
            byte[] bytes = new byte[recbyte];
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.RecordNo), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.ContentsLength), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes((int)this.ShapeType), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.Xmin), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.Ymin), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.Xmax), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.Ymax), EndianConverter.Endian.Little), 0, bytes, pos, 8); pos += 8;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.NumParts), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(plg.NumPoints), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;

            foreach (var partindex in plg.Parts)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(partindex), 0, bytes, pos, 4); pos += 4;
            }
            foreach (var pt in plg.Points)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(pt.X), 0, bytes, pos, 8); pos += 8;
                Buffer.BlockCopy(BitConverter.GetBytes(pt.Y), 0, bytes, pos, 8); pos += 8;
            }

            return bytes;
        }

        /// <summary>
        /// Same size rule as for polylines, so a ring's closing point adds 16 bytes like any other
        /// point.
        /// </summary>
        private int getdatasize(shpPolyGon plg)
        {
            int recsize = 0;
            return recsize = 4 + 32 + 8 + 4 * plg.Parts.Count + plg.NumPoints * 8 * 2;//部分、点
        }

        /// <summary>
        /// Writes the SHX index after the 100 bytes reserved for its header: one 8-byte big-endian
        /// offset-and-length pair per queued record, in the order the shapes were written. Returns
        /// the bytes written, 8 per record.
        /// </summary>
        public int WriteShxData()
        {
            // One buffer is reused for every entry; pos restarts at 0 each time so both words are
            // overwritten.
            byte[] bytes = new byte[8];
            int ret = 0;
            // Skipping to byte 100 leaves the header space that WriteShxHeader fills in
            // afterwards.
            if (fsshx.Position < 100)
            {
                this.fsshx.Seek(100, SeekOrigin.Begin);
            }

            foreach (var data in this.shxdata)
            {
                int pos = 0;
                Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(data.Offset), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
                Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(data.ContentsLength), EndianConverter.Endian.Big), 0, bytes, pos, 4); pos += 4;
                fsshx.Write(bytes, 0, bytes.Length);
                ret += bytes.Length;
            }
            return ret;
        }

        /// <summary>
        /// Writes a complete DBF in one pass from the current DBF position: a header built from ds
        /// with the record count taken from shapeobjlist, then one row per object. It neither
        /// changes ObjCount nor seeks, always returns 0, and if Terminate runs afterwards
        /// WriteDbfHeader rewrites the header at offset 0 from DbfSetting and ObjCount.
        /// </summary>
        public int WriteDbfHed<T>(dbfSetting ds, T[] shapeobjlist) where T : ShapeObject
        {
            var shapeobjlist2 = shapeobjlist.ToList();
            int ret = 0;
            dbfhed.flug = 3;
            // The year is stored as its offset from 1900 in one byte, so 2024 gives 124.
            int year = ds.LastUpdate.Year - 1900;
            year %= 255;
            this.dbfhed.year = (byte)year;
            this.dbfhed.month = (byte)ds.LastUpdate.Month;
            this.dbfhed.date = (byte)ds.LastUpdate.Day;
            this.dbfhed.RecordCnt = shapeobjlist2.Count;
            // Header size is 32 bytes of file header, 32 per field descriptor and one terminator
            // byte, so three fields give 129.
            this.dbfhed.HeddreBytes = (ushort)(32 + ds.FieldName.Count() * 32 + 1);
            int rb = 0;
            for (int i = 0; i < ds.FieldLength.Count(); i++)
            {
                rb += ds.FieldLength[i];

            }
            // A row is the sum of the field lengths plus one leading flag byte, so lengths 10, 8
            // and 5 give 24.
            this.dbfhed.RecordBytes = (ushort)(rb + 1);
            dbfhed.Tran = 0;
            dbfhed.Cipher = 0;
            dbfhed.MDX = 0;
            dbfhed.LangDriver = 0;
            dbfhed.FieldHed = new List<dbfFieldHed>();
            for (int i = 0; i < ds.FieldName.Count(); i++)
            {
                dbfhed.FieldHed.Add(new dbfFieldHed());
                dbfhed.FieldHed.Last().FieldName = ds.FieldName[i];
                dbfhed.FieldHed.Last().FieldType = ds.FieldType[i];
                dbfhed.FieldHed.Last().FieldLength = ds.FieldLength[i];
                dbfhed.FieldHed.Last().DecimalLength = ds.DecimalLength[i];
                dbfhed.FieldHed.Last().WorkID = 0;
                dbfhed.FieldHed.Last().MDX = 0;
            }

            //データ領域
            byte[] bytes = new byte[dbfhed.HeddreBytes];
            int pos = 0;

            //フラグ
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.flug), 0, bytes, pos, 1); pos += 1;
            //年yy
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.year), 0, bytes, pos, 1); pos += 1;
            //月mm
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.month), 0, bytes, pos, 1); pos += 1;
            //日dd
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.date), 0, bytes, pos, 1); pos += 1;
            //レコード数n
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(dbfhed.RecordCnt), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            //ヘッダ部のバイト数m
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(dbfhed.HeddreBytes), EndianConverter.Endian.Little), 0, bytes, pos, 2); pos += 2;
            //レコード部のバイト数l
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(dbfhed.RecordBytes), EndianConverter.Endian.Little), 0, bytes, pos, 2); pos += 2;
            //予備
            pos += 2;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.Tran), 0, bytes, pos, 1); pos += 1;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.Cipher), 0, bytes, pos, 1); pos += 1;
            //予備
            pos += 12;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.MDX), 0, bytes, pos, 1); pos += 1;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.LangDriver), 0, bytes, pos, 1); pos += 1;
            //予備
            pos += 2;

            // Each field descriptor fills 32 bytes: a 10-byte name, a zero byte, the type letter,
            // 4 reserved, length, decimals, 2 reserved, the work-area id, 10 reserved and the MDX
            // flag. Single-byte values are copied as the first byte of their 2-byte form, which is
            // the low byte on a little-endian machine.
            foreach (var hitem in dbfhed.FieldHed)
            {
                byte[] FieldName = DbfEnc.GetBytes(hitem.FieldName);
                int Hlen = FieldName.Length;
                // Names longer than 10 encoded bytes are cut to 10; shorter ones leave the rest of
                // the 10 bytes zero from the zeroed array.
                if (10 < Hlen)
                {
                    Hlen = 10;
                }
                // pos always advances the full 10 bytes whatever the name's length, so the type
                // byte sits at offset 11 of every descriptor.
                Buffer.BlockCopy(EndianConverter.Convert(FieldName, EndianConverter.Endian.Little), 0, bytes, pos, Hlen); pos += 10;
                //フィールド名（10byte 大文字小文字区別）
                pos += 1;
                //バイナリ00h
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.FieldType), 0, bytes, pos, 1); pos += 1;
                //属性タイプ
                pos += 4;
                //予備
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.FieldLength), 0, bytes, pos, 1); pos += 1;
                //属性データ長
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.DecimalLength), 0, bytes, pos, 1); pos += 1;
                //小数点以下の桁数
                pos += 2;
                //予備
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.WorkID), 0, bytes, pos, 1); pos += 1;
                //ワークエリアＩＤ
                pos += 10;
                //予備
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.MDX), 0, bytes, pos, 1); pos += 1;
                //存在ＭＤＸフラグ
            }
            //ターミネーター（ヘッダ部の終わりのマーカ）
            bytes[pos] = 0x0d;

            //Write
            fsdbf.Write(bytes, 0, bytes.Length);


            // Rows are appended straight after the header in list order, formatted the same way as
            // in WriteDbfData.
            foreach (var item in shapeobjlist2)
            {
                pos = 0;
                // Each row starts as all spaces, so the flag byte stays a space and unused field
                // bytes are space-padded.
                bytes = Enumerable.Repeat((byte)0x20, dbfhed.RecordBytes).ToArray();
                pos += 1;//flagは20h（記録有り）
                for (int i = 0; i < dbfhed.FieldHed.Count; i++)
                {
                    string recstr = "";
                    // The field type byte is read as a letter: C fields take the text as given, N
                    // and F fields are reformatted, and any other type is copied as it is, like C.
                    switch ((char)dbfhed.FieldHed[i].FieldType)
                    {
                        case 'C':
                            recstr = item.Attr[i];
                            break;
                        case 'F':
                        case 'N':
                            // With decimals, the text is parsed with the invariant culture and
                            // rounded to that many places, so "3.14159" with 2 decimals becomes
                            // "3.14"; without decimals it goes through long, so "007" becomes "7".
                            // Text that does not parse throws a FormatException.
                            if (0 < dbfhed.FieldHed[i].DecimalLength)
                            {
                                double d = double.Parse(item.Attr[i], CultureInfo.InvariantCulture);
                                recstr = d.ToString("F" + dbfhed.FieldHed[i].DecimalLength.ToString(), CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                recstr = long.Parse(item.Attr[i]).ToString();
                            }
                            break;
                        default:
                            recstr = item.Attr[i];
                            break;
                    }
                    byte[] RecordValue = DbfEnc.GetBytes(recstr);
                    int recordlen = RecordValue.Length;
                    // A value longer than its field is cut to the field width in bytes, keeping
                    // its first bytes, so "123456" in a width-4 numeric field is written as
                    // "1234".
                    if (dbfhed.FieldHed[i].FieldLength < recordlen)
                    {
                        recordlen = dbfhed.FieldHed[i].FieldLength;
                    }
                    // Character values are left-aligned; other values are right-aligned inside
                    // their field, with the padding spaces on the left; "42" in a width-5 numeric
                    // field becomes "   42".
                    Buffer.BlockCopy(EndianConverter.Convert(RecordValue, EndianConverter.Endian.Little), 0, bytes, pos + ((char)dbfhed.FieldHed[i].FieldType == 'C' ? 0 : dbfhed.FieldHed[i].FieldLength - recordlen), recordlen); ; pos += dbfhed.FieldHed[i].FieldLength;
                }
                fsdbf.Write(bytes, 0, bytes.Length);
            }

            return ret;
        }
        /// <summary>
        /// Fills in the DBF header at offset 0 from DbfSetting, with ObjCount as the record count,
        /// over the space InitDbf skipped. Terminate calls it after the rows are written so the
        /// count is final; always returns 0.
        /// </summary>
        public int WriteDbfHeader()
        {
            int ret = 0;
            dbfhed.flug = 3;
            // DbfSetting has to be set, by the three-argument constructor or the property, before
            // this runs.
            int year = DbfSetting.LastUpdate.Year - 1900;
            year %= 255;
            dbfhed.year = (byte)year;
            dbfhed.month = (byte)DbfSetting.LastUpdate.Month;
            dbfhed.date = (byte)DbfSetting.LastUpdate.Day;
            dbfhed.RecordCnt = ObjCount;
            dbfhed.HeddreBytes = (ushort)(32 + DbfSetting.FieldName.Count() * 32 + 1);
            int rb = 0;
            for (int i = 0; i < DbfSetting.FieldLength.Count(); i++)
            {
                rb += DbfSetting.FieldLength[i];

            }
            dbfhed.RecordBytes = (ushort)(rb + 1);
            dbfhed.Tran = 0;
            dbfhed.Cipher = 0;
            dbfhed.MDX = 0;
            dbfhed.LangDriver = 0;
            // The field descriptors are rebuilt here from DbfSetting, replacing those that InitDbf
            // set up.
            dbfhed.FieldHed = new List<dbfFieldHed>();
            for (int i = 0; i < DbfSetting.FieldName.Count(); i++)
            {
                dbfhed.FieldHed.Add(new dbfFieldHed());
                dbfhed.FieldHed.Last().FieldName = DbfSetting.FieldName[i];
                dbfhed.FieldHed.Last().FieldType = DbfSetting.FieldType[i];
                dbfhed.FieldHed.Last().FieldLength = DbfSetting.FieldLength[i];
                dbfhed.FieldHed.Last().DecimalLength = DbfSetting.DecimalLength[i];
                dbfhed.FieldHed.Last().WorkID = 0;
                dbfhed.FieldHed.Last().MDX = 0;
            }

            //データ領域
            byte[] bytes = new byte[dbfhed.HeddreBytes];
            int pos = 0;

            //フラグ
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.flug), 0, bytes, pos, 1); pos += 1;
            //年yy
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.year), 0, bytes, pos, 1); pos += 1;
            //月mm
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.month), 0, bytes, pos, 1); pos += 1;
            //日dd
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.date), 0, bytes, pos, 1); pos += 1;
            //レコード数n
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(dbfhed.RecordCnt), EndianConverter.Endian.Little), 0, bytes, pos, 4); pos += 4;
            //ヘッダ部のバイト数m
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(dbfhed.HeddreBytes), EndianConverter.Endian.Little), 0, bytes, pos, 2); pos += 2;
            //レコード部のバイト数l
            Buffer.BlockCopy(EndianConverter.Convert(BitConverter.GetBytes(dbfhed.RecordBytes), EndianConverter.Endian.Little), 0, bytes, pos, 2); pos += 2;
            //予備
            pos += 2;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.Tran), 0, bytes, pos, 1); pos += 1;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.Cipher), 0, bytes, pos, 1); pos += 1;
            //予備
            pos += 12;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.MDX), 0, bytes, pos, 1); pos += 1;
            //予備
            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dbfhed.LangDriver), 0, bytes, pos, 1); pos += 1;
            //予備
            pos += 2;

            foreach (var hitem in dbfhed.FieldHed)
            {
                byte[] FieldName = DbfEnc.GetBytes(hitem.FieldName);
                int Hlen = FieldName.Length;
                if (10 < Hlen)
                {
                    Hlen = 10;
                }
                Buffer.BlockCopy(EndianConverter.Convert(FieldName, EndianConverter.Endian.Little), 0, bytes, pos, Hlen); pos += 10;
                //フィールド名（10byte 大文字小文字区別）
                pos += 1;
                //バイナリ00h
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.FieldType), 0, bytes, pos, 1); pos += 1;
                //属性タイプ
                pos += 4;
                //予備
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.FieldLength), 0, bytes, pos, 1); pos += 1;
                //属性データ長
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.DecimalLength), 0, bytes, pos, 1); pos += 1;
                //小数点以下の桁数
                pos += 2;
                //予備
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.WorkID), 0, bytes, pos, 1); pos += 1;
                //ワークエリアＩＤ
                pos += 10;
                //予備
                Buffer.BlockCopy(BitConverter.GetBytes((Int16)hitem.MDX), 0, bytes, pos, 1); pos += 1;
                //存在ＭＤＸフラグ
            }
            //ターミネーター（ヘッダ部の終わりのマーカ）
            bytes[pos] = 0x0d;

            //Write
            this.fsdbf.Seek(0, SeekOrigin.Begin);
            // Since the stream was rewound to 0, this covers exactly the reserved space: the
            // header length equals GetDbfHeaderSize for the same field count, so the first row is
            // left untouched.
            fsdbf.Write(bytes, 0, bytes.Length);

            return ret;
        }

        /// <summary>
        /// dbfサイズ取得
        /// </summary>
        public int GetDbfHeaderSize(int attributeCount)
        {
            // Two fields give 32 + 64 + 1 = 97 bytes, the same length WriteDbfHeader later writes,
            // which keeps the first row's position and the header in agreement.
            return 32 + 32 * attributeCount + 1;
        }
        /// <summary>
        /// Prepares for row-by-row DBF writing: it sets the row size and field descriptors that
        /// WriteDbfData reads, then moves the DBF stream past the header space. Needs DbfSetting
        /// and ShapeFileOpen first, and must run before the first WriteDbfData.
        /// </summary>
        public void InitDbf()
        {
            // レコード長を取得 
            this.SetRecordBytes(DbfSetting);

            // フィールドヘッダを取得
            this.SetFieldHeader(DbfSetting);

            // ストリームポジションを更新
            int offset = this.GetDbfHeaderSize(DbfSetting.FieldName.Count());
            this.SeekDbf(offset);
        }

        /// <summary>
        /// Replaces any earlier descriptors; WriteDbfData takes each field's type, width and
        /// decimal count from them when formatting a row.
        /// </summary>
        public void SetFieldHeader(dbfSetting ds)
        {
            dbfhed.FieldHed = new List<dbfFieldHed>();
            for (int i = 0; i < ds.FieldName.Count(); i++)
            {
                dbfFieldHed item = new dbfFieldHed();
                item.FieldName = ds.FieldName[i];
                item.FieldType = ds.FieldType[i];
                item.FieldLength = ds.FieldLength[i];
                item.DecimalLength = ds.DecimalLength[i];
                item.WorkID = 0;
                item.MDX = 0;
                dbfhed.FieldHed.Add(item);
            }
        }

        /// <summary>
        /// レコード長を取得
        /// </summary>
        public void SetRecordBytes(dbfSetting ds)
        {
            // Reset to 0 first so a second call does not add onto the previous total; the extra 1
            // is the flag byte at the start of each row.
            dbfhed.RecordBytes = 0;
            ds.FieldLength.ForEach(f => { dbfhed.RecordBytes += f; });
            dbfhed.RecordBytes += 1;
        }
        /// <summary>
        /// InitDbf uses this to place the first row just after the header space.
        /// </summary>
        public void SeekDbf(int offset)
        {
            this.fsdbf.Seek(offset, SeekOrigin.Begin);
        }

        /// <summary>
        /// Appends one attribute row at the DBF stream's current position and counts it in
        /// ObjCount. Field i is filled from so.Attr[i], so Attr needs an entry for each field in
        /// field order. Returns the position after the last field, which equals RecordBytes, e.g.
        /// 24 for widths 10, 8 and 5.
        /// </summary>
        public int WriteDbfData<T>(T so) where T : ShapeObject
        {
            ObjCount++;
            //データ領域
            byte[] bytes = Enumerable.Repeat((byte)0x20, dbfhed.RecordBytes).ToArray();
            int pos = 0;
            pos += 1;//flagは20h（記録有り）
            for (int i = 0; i < dbfhed.FieldHed.Count; i++)
            {
                string recstr = "";
                switch ((char)dbfhed.FieldHed[i].FieldType)
                {
                    case 'C':
                        recstr = so.Attr[i];
                        break;
                    case 'F':
                    case 'N':
                        if (0 < dbfhed.FieldHed[i].DecimalLength)
                        {
                            double d = double.Parse(so.Attr[i], CultureInfo.InvariantCulture);
                            recstr = d.ToString("F" + dbfhed.FieldHed[i].DecimalLength.ToString(), CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            recstr = long.Parse(so.Attr[i]).ToString();
                        }
                        break;
                    default:
                        recstr = so.Attr[i];
                        break;
                }
                byte[] RecordValue = DbfEnc.GetBytes(recstr);
                int recordlen = RecordValue.Length;
                // The byte length of the encoded value, not its character count, is compared with
                // the field width.
                if (dbfhed.FieldHed[i].FieldLength < recordlen)
                {
                    recordlen = dbfhed.FieldHed[i].FieldLength;
                }
                // pos then moves on by the full field width whatever the value's length, so every
                // field keeps its fixed place in the row.
                Buffer.BlockCopy(EndianConverter.Convert(RecordValue, EndianConverter.Endian.Little), 0, bytes, pos + ((char)dbfhed.FieldHed[i].FieldType == 'C' ? 0 : dbfhed.FieldHed[i].FieldLength - recordlen), recordlen); ; pos += dbfhed.FieldHed[i].FieldLength;
            }
            // Written at the current position, so after InitDbf the first row lands right after
            // the reserved header and each later row follows the previous one.
            fsdbf.Write(bytes, 0, bytes.Length);
            return pos;
        }

        /// <summary>
        /// Writes the same fixed JGD 2011 geographic coordinate system text in degree units,
        /// whatever coordinates the shapes hold, and always returns 0.
        /// </summary>
        public int WritePrj()
        {
            //GCS_JGD_2011
            string prj = "GEOGCS[\"GCS_JGD_2011\",DATUM[\"D_JGD_2011\",SPHEROID[\"GRS_1980\",6378137,298.257222101]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.017453292519943295]]";
            byte[] bytes = ShapefileWriter.PrjEnc.GetBytes(prj);
            fsprj.Write(bytes, 0, bytes.Length);
            return 0;
        }
        #region shpHedderClass
        /// <summary>
        /// Values for the SHP and SHX main headers; the WriteShpData overloads widen the box across
        /// all shapes, and HedderWrite sets FileLength in 16-bit words.
        /// </summary>
        private class shpHedder
        {
            public int FileCode { get; set; }//9994
            public UInt32 FileLength { get; set; }//length 50%
            public int Version { get; set; }//1000
            public double Xmin { get; set; }
            public double Ymin { get; set; }
            public double Xmax { get; set; }
            public double Ymax { get; set; }
            public double Zmin { get; set; }
            public double Mmax { get; set; }
        }
        #endregion
        #region RecordClass
        /// <summary>
        /// Common record header: the 1-based record number and the content length in 16-bit words,
        /// excluding these 8 bytes.
        /// </summary>
        private class shpRecordHedder
        {
            public int RecordNo { get; set; }
            public int ContentsLength { get; set; }
        }
        #region ShapePoint
        private class shpPoint : shpRecordHedder
        {
            public double X { get; set; }
            public double Y { get; set; }
        }
        #endregion
        #region ShapePolyLine
        /// <summary>
        /// Content of one polyline record; its box covers this record's points only, while shphed
        /// holds the box of the whole file.
        /// </summary>
        private class shpPolyLine : shpRecordHedder
        {
            public double Xmin { get; set; }
            public double Ymin { get; set; }
            public double Xmax { get; set; }
            public double Ymax { get; set; }
            public int NumParts { get; set; }
            public int NumPoints { get; set; }
            public List<int> Parts { get; set; }
            public List<dPoint> Points { get; set; }


        }
        #endregion
        #region ShapePolyGon
        private class shpPolyGon : shpRecordHedder
        {
            public double Xmin { get; set; }
            public double Ymin { get; set; }
            public double Xmax { get; set; }
            public double Ymax { get; set; }
            public int NumParts { get; set; }
            public int NumPoints { get; set; }
            public List<int> Parts { get; set; }
            public List<dPoint> Points { get; set; }
        }
        #endregion

        #endregion

        #region SHXClass
        /// <summary>
        /// One queued SHX entry; both values are in 16-bit words, as the SHX format stores them.
        /// </summary>
        private class shxData
        {
            public int Offset { get; set; }
            public int ContentsLength { get; set; }
        }
        #endregion

        #region DBFHedderClass
        /// <summary>
        /// DBF header values; RecordBytes and FieldHed are also read by WriteDbfData to lay out
        /// each row.
        /// </summary>
        private class dbfHedder
        {
            public byte flug { get; set; }//3
            public byte year { get; set; }//yymmdd
            public byte month { get; set; }
            public byte date { get; set; }//日付
            public int RecordCnt { get; set; }//レコード数
            public ushort HeddreBytes { get; set; }
            public ushort RecordBytes { get; set; }
            public byte Tran { get; set; }//0bit
            public byte Cipher { get; set; }//0bit
            public byte MDX { get; set; }//0bit Work-Reserve(12byte)
            public byte LangDriver { get; set; }//0bit
            public List<dbfFieldHed> FieldHed { get; set; }
        }
        /// <summary>
        /// FieldType holds a letter code such as C, N or F as a byte; FieldLength and DecimalLength
        /// are single bytes, so a field is at most 255 bytes wide.
        /// </summary>
        private class dbfFieldHed
        {
            public string FieldName { get; set; }//10byte
            public byte FieldType { get; set; }
            public byte FieldLength { get; set; }
            public byte DecimalLength { get; set; }
            public byte WorkID { get; set; }//(1 byte)
            public byte MDX { get; set; }
        }
        #endregion

        /// <summary>
        /// All four streams are null until ShapeFileOpen creates them.
        /// </summary>
        private FileStream fsshp = null;
        private FileStream fsshx = null;
        private FileStream fsdbf = null;
        private FileStream fsprj = null;
        /// <summary>
        /// Next record number to write; init sets it to 1 and each shape record adds one.
        /// </summary>
        private int recordno = 0;
        /// <summary>
        /// Accumulates the file-wide box across every shape written on this instance; nothing
        /// resets it.
        /// </summary>
        private shpHedder shphed = new shpHedder();
        /// <summary>
        /// Entries queued in record order, one per shape record, and written out only by
        /// WriteShxData.
        /// </summary>
        private List<shxData> shxdata = new List<shxData>();
        /// <summary>
        /// Filled by InitDbf or the header writers and read by WriteDbfData for every row.
        /// </summary>
        private dbfHedder dbfhed = new dbfHedder();
    }

}
