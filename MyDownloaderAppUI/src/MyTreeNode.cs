/*
 * Models a tree of nodes, each with its children, a parent link and two collections of
 * SmartDownModel items: a list, and a dictionary keyed by Id or by Url. A node's Name is its path
 * from the root, with node names joined by ";". Name is built on first read and cached; Level
 * counts its separators, and findTreeNodeByName walks the same path back down. The collecting
 * methods recurse depth-first and read data only from leaf nodes, so items stored on a node that
 * has children are ignored. Parent and child links are set from outside through the properties.
 */
using System;
using System.Collections.Generic;
using common;
namespace common
{
    /// <summary>
    /// 节点类自定义
    /// </summary>
    public class MyTreeNode
    {
        /// <summary>
        /// All three collections start empty so the recursive walks can read Count and enumerate
        /// them without null checks.
        /// </summary>
        public MyTreeNode()
        {
            smartDownList = new List<SmartDownModel>();
            smartDownDic = new Dictionary<string, SmartDownModel>();
            subNodeList = new List<MyTreeNode>();
        }
        private int unitNum;
        private int isData = 1;//节点是否包含DATA数据
        private object tag;//业务类型
        private string publish;//版本
        private string nodeName;//节点名
        private List<SmartDownModel> smartDownList;
        /// <summary>
        /// Shared by addSmartDownToDic, which keys by Id, and the Url methods, which key by Url, so
        /// one dictionary may hold both kinds of key. The list above is separate and none of the
        /// add methods update it.
        /// </summary>
        private Dictionary<string, SmartDownModel> smartDownDic;
        private MyTreeNode parentNode;
        private List<MyTreeNode> subNodeList;
        private string name;
        private int type;
     

        public int IsData
        {
            get { return isData; }
            set { isData = value; }
        }
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        public string NodeName
        {
            get { return nodeName; }
            set { nodeName = value; }
        }
        public string Publish
        {
            get { return publish; }
            set { publish = value; }
        }
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public int UnitNum
        {
            get { return unitNum; }
            set { unitNum = value; }

        }
        public List<SmartDownModel> SmartDownList
        {
            get { return smartDownList; }
            set { smartDownList = value; }
        }
        public Dictionary<string, SmartDownModel> SmartDownDic
        {
            get { return smartDownDic; }
            set { smartDownDic = value; }
        }
        public MyTreeNode ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }

        }
        public List<MyTreeNode> SubNodeList
        {
            get { return subNodeList; }
            set { subNodeList = value; }
        }
        public string Name
        {
            get
            {
                // A name set through the setter, or one already built, is returned as is.
                // Otherwise the path is computed and cached, so a later change of parent or
                // NodeName is not reflected.
                if (name != null)
                {
                    return name;
                }
                else
                {
                    return getNodeName(this, nodeName);
                }
            }
            set { this.name = value; }
        }
        /// <summary>
        /// 根据这个节点生成Name
        /// </summary>
        /// <param name="myRootNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string getNodeName(MyTreeNode myRootNode, string name)
        {
            // Walks up one parent per call, prefixing that parent's NodeName. For example, C under
            // B under root A goes from "C" to "B;C" to "A;B;C".
            if (myRootNode.ParentNode != null)
            {
                name = myRootNode.ParentNode.NodeName + ";" + name;
                return getNodeName(myRootNode.ParentNode, name);
            }
            else
            {
                // Reaching the root caches the full path on the node the method was called on,
                // which is not necessarily myRootNode.
                this.name = name;
                return name;
            }

        }
        /// <summary>
        /// 通过节点名字找出子节点
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public MyTreeNode findSubTreeNodeByNodeName(string nodeName)
        {
            MyTreeNode mynode = null;
            // Linear search of direct children only; returns the first child whose NodeName
            // matches exactly, or null.
            foreach (MyTreeNode subn in subNodeList)
            {
                if (subn.nodeName.Equals(nodeName))
                {
                    mynode = subn;
                    break;
                }
            }
            return mynode;
        }

        /// <summary>
        /// 通过Name查找节点
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MyTreeNode findTreeNodeByName(string name)
        {
            MyTreeNode myretNode = this;
            char[] ch0 = new char[] { ';' };
            // Empty segments are dropped. The loop starts at index 1 because segment 0 is taken as
            // this node's own name, without checking it.
            string[] arry = name.Split(ch0, StringSplitOptions.RemoveEmptyEntries);
            // Stops early when a step finds no child, giving null, or when it reaches a node with
            // no children. In the second case that node is returned even if segments remain; for
            // example, "A;B;C" from A returns B when B is a leaf.
            for (int i = 1; myretNode != null && myretNode.subNodeList.Count > 0 && i < arry.Length; i++)
            {
                myretNode = myretNode.findSubTreeNodeByNodeName(arry[i]);
            }
            return myretNode;
        }

        /// <summary>
        /// Removing first makes a repeated Id replace the old entry instead of making Add throw
        /// ArgumentException.
        /// </summary>
        public void addSmartDownToDic(SmartDownModel smartdown)
        {
            if (SmartDownDic.ContainsKey(smartdown.Id))
            {
                SmartDownDic.Remove(smartdown.Id);
            }
            SmartDownDic.Add(smartdown.Id, smartdown);
        }
        /// <summary>
        /// 增加URL的映射
        /// </summary>
        /// <param name="smartdown"></param>
        public void addUrlSmartDownToDic(SmartDownModel smartdown, bool overwriteFlag)
        {
            // With overwriteFlag the newest item for a Url replaces the old one; without it, the
            // first item stored for that Url is kept.
            if (overwriteFlag)
            {
                if (SmartDownDic.ContainsKey(smartdown.Url))
                {
                    SmartDownDic.Remove(smartdown.Url);
                }
                SmartDownDic.Add(smartdown.Url, smartdown);
            }
            else
            {
                if (!SmartDownDic.ContainsKey(smartdown.Url))
                {
                    SmartDownDic.Add(smartdown.Url, smartdown);
                }
            }

        }

        /// <summary>
        /// 删除URL的映射
        /// </summary>
        /// <param name="smartdown"></param>
        /// <param name="overwriteFlag"></param>
        public void subUrlSmartDownFomDic(SmartDownModel smartdown, bool overwriteFlag)
        {
            if (overwriteFlag)
            {
                if (SmartDownDic.ContainsKey(smartdown.Url))
                {
                    SmartDownDic.Remove(smartdown.Url);
                }
            }
            else
            {
                if (!SmartDownDic.ContainsKey(smartdown.Url))
                {
                    SmartDownDic.Remove(smartdown.Url);
                }
            }
        }

        /// <summary>
        /// 通过url变换成树节点
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public SmartDownModel getTreeNodeByUrl(string url)
        {
            // Matches the leaf items of this subtree by their Url property rather than by key.
            // Returns the first match in dictionary enumeration order, or null.
            Dictionary<string, SmartDownModel> dic = getLeafSmartDownDic();
            foreach (SmartDownModel smartdown in dic.Values)
            {
                if (smartdown.Url.Equals(url))
                {
                    return smartdown;
                }
            }
            return null;
        }
        /// <summary>
        /// 清除节点信息
        /// </summary>
        internal void clear()
        {
            // Clears data through the whole subtree before detaching the children. The children
            // keep their ParentNode links and this node keeps its cached Name.
            removeSmartdown(this);
            this.subNodeList.Clear();
        }

        /// <summary>
        /// 清除数据节点列表
        /// </summary>
        /// <param name="mynode"></param>
        public void removeSmartdown(MyTreeNode mynode)
        {
            // Recurses into every descendant but leaves the subNodeList entries in place.
            mynode.smartDownList.Clear();
            mynode.smartDownDic.Clear();
            foreach (MyTreeNode mytNode in mynode.subNodeList)
            {
                removeSmartdown(mytNode);
            }
        }

        /// <summary>
        /// 生成此节点URL数据列表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, SmartDownModel> getLeafUrlSmartDownDic()
        {
            Dictionary<string, SmartDownModel> smartdownDic = new Dictionary<string, SmartDownModel>();
            try
            {
                // A failure during the walk is swallowed, so the caller gets whatever was
                // collected before it, possibly an empty dictionary.
                addToUrlSmartdownDic(smartdownDic, this);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return smartdownDic;
        }
        /// <summary>
        /// 加入SmartdownDic
        /// </summary>
        /// <param name="smartdownDic"></param>
        /// <param name="rootnode"></param>
        public void addToUrlSmartdownDic(Dictionary<string, SmartDownModel> smartdownDic, MyTreeNode rootnode)
        {
            if (rootnode.subNodeList.Count > 0)
            {
                foreach (MyTreeNode mytnode in rootnode.subNodeList)
                {
                    addToUrlSmartdownDic(smartdownDic, mytnode);
                }
            }
            else
            {
                foreach (SmartDownModel sdownmodel in rootnode.SmartDownDic.Values)
                {
                    // When a Url repeats across leaves, the first item met in depth-first order is
                    // kept.
                    if (!smartdownDic.ContainsKey(sdownmodel.Url))
                    {
                        smartdownDic.Add(sdownmodel.Url, sdownmodel);
                    }
                }
            }

        }
        /// <summary>
        /// 生成此节点数据列表
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, SmartDownModel> getLeafSmartDownDic()
        {
            Dictionary<string, SmartDownModel> smartdownDic = new Dictionary<string, SmartDownModel>();
            try
            {
                addToSmartdownDic(smartdownDic, this);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return smartdownDic;
        }
        /// <summary>
        /// 加入SmartdownDic
        /// </summary>
        /// <param name="smartdownDic"></param>
        /// <param name="rootnode"></param>
        public void addToSmartdownDic(Dictionary<string, SmartDownModel> smartdownDic, MyTreeNode rootnode)
        {
            if (rootnode.subNodeList.Count > 0)
            {
                foreach (MyTreeNode mytnode in rootnode.subNodeList)
                {
                    addToSmartdownDic(smartdownDic, mytnode);
                }
            }
            else
            {
                foreach (KeyValuePair<string, SmartDownModel> sd in rootnode.SmartDownDic)
                {
                    // Keys are copied as each leaf stores them, whether Id or Url; a key already
                    // seen on an earlier leaf keeps its first item.
                    if (!smartdownDic.ContainsKey(sd.Key))
                    {
                        smartdownDic.Add(sd.Key, sd.Value);
                    }
                }
            }

        }

        /// <summary>
        /// 当前节点的子节点集
        /// </summary>
        /// <returns></returns>
        public List<SmartDownModel> getLeafSmartDownList()
        {
            List<SmartDownModel> smartdownList = new List<SmartDownModel>();
            try
            {
                addToSmartdownList(smartdownList, this);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return smartdownList;
        }
        /// <summary>
        /// 加入smartdownList
        /// </summary>
        /// <param name="smartdownList"></param>
        /// <param name="rootnode"></param>
        public void addToSmartdownList(List<SmartDownModel> smartdownList, MyTreeNode rootnode)
        {
            if (rootnode.subNodeList.Count > 0)
            {
                foreach (MyTreeNode mytnode in rootnode.subNodeList)
                {
                    addToSmartdownList(smartdownList, mytnode);
                }
            }
            else
            {
                // Unlike the dictionary walks, this keeps duplicates: an item listed on two leaves
                // appears twice.
                smartdownList.AddRange(rootnode.SmartDownList);

            }
        }
        /// <summary>
        /// 此节点下叶子节点中的资料数（重复的只算一次）
        /// </summary>
        /// <returns></returns>
        public int GetSmartDownCount()
        {
            // Counts distinct keys across leaves, so an item a leaf stores under both its Id and
            // its Url is counted once per key.
            return getLeafSmartDownDic().Count;
        }
        /// <summary>
        /// 当前节点层数
        /// </summary>
        /// <returns></returns>
        public int Level()
        {
            char[] ch0 = new char[] { ';' };
            string[] arry = Name.Split(ch0);
            // The root has no separator and gives 0, while "A;B;C" gives 2. Empty segments are not
            // dropped here, so a NodeName containing ";" raises the count.
            return arry.Length - 1;
        }
    }
}
