// Stand-in for the WeEngine library's package model: the package tree read from the package XML,
// the run-state (data node) tree that the engine reports, and the conversions between them.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WeEngine.CommonDto.WeInfo;
using WeEngine.Packages;
using WeEngine.Packages.XmlSetting.Models;

namespace WeEngine.Packages.XmlSetting.Models
{
    /// <summary>One element of the package XML (Package, Round, Block, Flow, FlowNode or Scene).</summary>
    public class PackageNode
    {
        public int Id { get; set; }
        public string NodeType { get; set; }
        public string Name { get; set; }
        public string PackageNo { get; set; }

        /// <summary>Scene path, on Scene nodes.</summary>
        public string Path { get; set; }

        public bool IsStart { get; set; }

        /// <summary>The play whose run state this tree carries, once ConvertToNode laid it over the package.</summary>
        public string RunningId { get; set; }

        public int CurrentRoundIndex { get; set; }

        public List<PackageNode> Children { get; set; } = new List<PackageNode>();

        /// <summary>The tree as a data node; with state, the IsStart flags and run id are kept.</summary>
        public PackageDataNode Convert2DataNode(bool withState)
        {
            return new PackageDataNode
            {
                Id = withState ? RunningId ?? PackageNo : PackageNo,
                Name = Name,
                PackageNo = PackageNo,
                CurrentRoundIndex = withState ? CurrentRoundIndex : 0,
                Children = Children.Select(r => new RoundDataNode
                {
                    Id = r.Id, Name = r.Name, IsStart = withState && r.IsStart,
                    Children = r.Children.Select(b => new BlockDataNode
                    {
                        Id = b.Id, Name = b.Name, IsStart = withState && b.IsStart,
                        Children = b.Children.Select(f => new FlowDataNode
                        {
                            Id = f.Id, Name = f.Name, IsStart = withState && f.IsStart,
                            Children = f.Children.Select(n => ToFlowNode(n, withState)).ToList()
                        }).ToList()
                    }).ToList()
                }).ToList()
            };
        }

        private static FlowNodeDataNode ToFlowNode(PackageNode node, bool withState)
        {
            return new FlowNodeDataNode
            {
                Id = node.Id, Name = node.Name, IsStart = withState && node.IsStart,
                SceneNodes = node.Children.Where(c => c.NodeType == "Scene")
                    .Select(s => new SceneDataNode { Id = s.Id, Name = s.Name, Path = s.Path, IsStart = withState && s.IsStart }).ToList(),
                Children = node.Children.Where(c => c.NodeType == "FlowNode").Select(c => ToFlowNode(c, withState)).ToList()
            };
        }
    }
}

namespace WeEngine.Packages
{
    public class DataNodeBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsStart { get; set; }
    }

    public class SceneDataNode : DataNodeBase
    {
        public string Path { get; set; }
    }

    public class FlowNodeDataNode : DataNodeBase
    {
        public List<SceneDataNode> SceneNodes { get; set; }
        public List<FlowNodeDataNode> Children { get; set; }
    }

    public class FlowDataNode : DataNodeBase
    {
        public List<FlowNodeDataNode> Children { get; set; }
    }

    public class BlockDataNode : DataNodeBase
    {
        public List<FlowDataNode> Children { get; set; }
    }

    public class RoundDataNode : DataNodeBase
    {
        public List<BlockDataNode> Children { get; set; }
    }

    /// <summary>A play's run state: which rounds, blocks, flows, flow nodes and scenes have started.</summary>
    public class PackageDataNode
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PackageNo { get; set; }
        public int CurrentRoundIndex { get; set; }
        public List<RoundDataNode> Children { get; set; }

        /// <summary>A copy of the package tree with this run's started flags and run id laid over it.</summary>
        public PackageNode ConvertToNode(PackageNode package)
        {
            var started = new HashSet<string>();
            foreach (var r in Children ?? new List<RoundDataNode>())
            {
                Mark(started, r.IsStart, r.Id);
                foreach (var b in r.Children ?? new List<BlockDataNode>())
                {
                    Mark(started, b.IsStart, r.Id, b.Id);
                    foreach (var f in b.Children ?? new List<FlowDataNode>())
                    {
                        Mark(started, f.IsStart, r.Id, b.Id, f.Id);
                        foreach (var n in f.Children ?? new List<FlowNodeDataNode>())
                        {
                            MarkFlowNode(started, n, $"{r.Id}/{b.Id}/{f.Id}");
                        }
                    }
                }
            }
            var result = Copy(package, "", started);
            result.RunningId = Id;
            result.CurrentRoundIndex = CurrentRoundIndex;
            return result;
        }

        private static void Mark(HashSet<string> started, bool isStart, params int[] ids)
        {
            if (isStart)
            {
                started.Add(string.Join("/", ids));
            }
        }

        private static void MarkFlowNode(HashSet<string> started, FlowNodeDataNode node, string prefix)
        {
            var key = $"{prefix}/{node.Id}";
            if (node.IsStart)
            {
                started.Add(key);
            }
            foreach (var s in node.SceneNodes ?? new List<SceneDataNode>())
            {
                if (s.IsStart)
                {
                    started.Add($"{key}/{s.Id}");
                }
            }
            foreach (var c in node.Children ?? new List<FlowNodeDataNode>())
            {
                MarkFlowNode(started, c, key);
            }
        }

        private static PackageNode Copy(PackageNode node, string parentKey, HashSet<string> started)
        {
            var key = node.NodeType == "Package" ? "" : parentKey == "" ? node.Id.ToString() : $"{parentKey}/{node.Id}";
            return new PackageNode
            {
                Id = node.Id, NodeType = node.NodeType, Name = node.Name, PackageNo = node.PackageNo, Path = node.Path,
                IsStart = started.Contains(key),
                Children = node.Children.Select(c => Copy(c, key, started)).ToList()
            };
        }
    }
}

namespace WeEngine
{
    public static class PackageXmlConverter
    {
        /// <summary>Reads the package XML into its node tree.</summary>
        public static PackageNode ToPackage(this WePackageXmlDto dto)
        {
            if (string.IsNullOrEmpty(dto?.Xml))
            {
                return null;
            }
            var root = ReadNode(XElement.Parse(dto.Xml), dto.Id);
            root.PackageNo = dto.Id;
            return root;
        }

        /// <summary>The package as a run state in which nothing has started.</summary>
        public static PackageDataNode ToDataNode(this WePackageXmlDto dto)
        {
            return dto.ToPackage()?.Convert2DataNode(false);
        }

        private static PackageNode ReadNode(XElement element, string packageNo)
        {
            return new PackageNode
            {
                Id = (int?)element.Attribute("Id") ?? 0,
                NodeType = element.Name.LocalName,
                Name = (string)element.Attribute("Name"),
                Path = (string)element.Attribute("Path"),
                PackageNo = packageNo,
                Children = element.Elements().Select(e => ReadNode(e, packageNo)).ToList()
            };
        }
    }
}
