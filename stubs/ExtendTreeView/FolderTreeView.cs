// Stand-in for the outside library ExtendTreeView (not served by any registry):
// a TreeView that shows the file system's folders, loads sub-folders lazily and reports selections.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ExtendTreeView.Folder
{
    /// <summary>
    /// フォルダを表すツリーノード
    /// </summary>
    public class FolderTreeNode : TreeNode
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fullFolderPath">フォルダのフルパス</param>
        /// <param name="text">表示名</param>
        public FolderTreeNode(string fullFolderPath, string text) : base(text)
        {
            this.FullFolderPath = fullFolderPath;
            // 展開できるようにダミーの子を置く
            this.Nodes.Add(new TreeNode());
        }

        /// <summary>フォルダのフルパス</summary>
        public string FullFolderPath { get; private set; }

        /// <summary>子フォルダを読み込み済みか</summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// 子フォルダを読み込みます（読み込み済みなら何もしない）。
        /// </summary>
        public void LoadChildren()
        {
            if (this.IsLoaded)
            {
                return;
            }
            this.IsLoaded = true;
            this.Nodes.Clear();

            string[] dirs;
            try
            {
                dirs = Directory.GetDirectories(this.FullFolderPath);
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
            {
                return;
            }

            foreach (string dir in dirs.OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    // 中を読めないフォルダは表示しない（最初の 1 件だけ列挙して確かめる）
                    Directory.EnumerateDirectories(dir).Any();
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                {
                    continue;
                }
                this.Nodes.Add(new FolderTreeNode(dir, Path.GetFileName(dir)));
            }
        }
    }

    /// <summary>
    /// ノード選択イベントの引数
    /// </summary>
    public class FolderTreeViewArgs : EventArgs
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FolderTreeViewArgs(FolderTreeNode selectedNode)
        {
            this.SelectedNode = selectedNode;
        }

        /// <summary>選択されたノード</summary>
        public FolderTreeNode SelectedNode { get; private set; }
    }

    /// <summary>
    /// フォルダツリー
    /// </summary>
    public class FolderTreeView : TreeView
    {
        /// <summary>ノード選択イベントハンドラ</summary>
        public delegate void FolderTreeViewHandler(object sender, FolderTreeViewArgs e);

        /// <summary>ノード選択イベント</summary>
        public event FolderTreeViewHandler NodeSelected;

        /// <summary>
        /// コンストラクタ。ルートを読み込みます。
        /// </summary>
        public FolderTreeView()
        {
            this.HideSelection = false;
            this.Init();
        }

        /// <summary>選択中のフォルダノード</summary>
        public new FolderTreeNode SelectedNode
        {
            get { return base.SelectedNode as FolderTreeNode; }
            set { base.SelectedNode = value; }
        }

        /// <summary>
        /// ツリーを作り直し、ルート（Unix は "/"、Windows は各ドライブ）を並べます。
        /// </summary>
        public void Init()
        {
            this.BeginUpdate();
            try
            {
                this.Nodes.Clear();
                if (Path.DirectorySeparatorChar == '/')
                {
                    this.Nodes.Add(new FolderTreeNode("/", "/"));
                }
                else
                {
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        string root = drive.RootDirectory.FullName;
                        this.Nodes.Add(new FolderTreeNode(root, root.TrimEnd('\\')));
                    }
                }
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// パスをたどって展開し、たどれた最も深いノードを選択します（'\' と '/' のどちらの区切りも可）。
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public void SelectNode(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }
            if (this.Nodes.Count == 0)
            {
                this.Init();
            }

            char sep = Path.DirectorySeparatorChar;
            string target = path.Trim().Replace('\\', sep).Replace('/', sep);
            StringComparison cmp = sep == '/' ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            FolderTreeNode found = null;
            TreeNodeCollection nodes = this.Nodes;
            while (nodes != null)
            {
                FolderTreeNode next = null;
                foreach (TreeNode n in nodes)
                {
                    var node = n as FolderTreeNode;
                    if (node != null && IsSameOrAncestor(node.FullFolderPath, target, sep, cmp))
                    {
                        next = node;
                        break;
                    }
                }
                if (next == null)
                {
                    break;
                }
                found = next;
                if (string.Equals(next.FullFolderPath.TrimEnd(sep), target.TrimEnd(sep), cmp))
                {
                    break;
                }
                next.LoadChildren();
                next.Expand();
                nodes = next.Nodes;
            }

            if (found != null)
            {
                this.SelectedNode = found;
                found.EnsureVisible();
            }
        }

        /// <summary>
        /// 展開前に子フォルダを読み込みます。
        /// </summary>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            var node = e.Node as FolderTreeNode;
            if (node != null)
            {
                node.LoadChildren();
            }
            base.OnBeforeExpand(e);
        }

        /// <summary>
        /// 選択されたら NodeSelected を通知します。
        /// </summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            var node = e.Node as FolderTreeNode;
            if (node != null && this.NodeSelected != null)
            {
                this.NodeSelected(this, new FolderTreeViewArgs(node));
            }
        }

        /// <summary>
        /// folder が target 自身またはその祖先フォルダか判定します。
        /// </summary>
        private static bool IsSameOrAncestor(string folder, string target, char sep, StringComparison cmp)
        {
            string f = folder.TrimEnd(sep);
            string t = target.TrimEnd(sep);
            if (f.Length == 0)
            {
                // Unix のルート "/"
                return target.StartsWith(sep.ToString(), cmp);
            }
            return string.Equals(f, t, cmp) || t.StartsWith(f + sep, cmp);
        }
    }
}
