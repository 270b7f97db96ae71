// Stand-in for the WeEngine library (the drill engine's shared types): message types, the messages
// and score rows it sends, scene and guide models, and the data-centre DTOs that the back end reads.
using System.Collections.Generic;

namespace WeEngine.Enum
{
    public enum MessageType
    {
        StartPlayMessage = 1,
        EndPlayMessage = 2,
        RunningInfoMessage = 3,
        RoundScoreMessage = 4,
        ScenePanoramaMessage = 5,
        GuideMessage = 6,
        EnvironmentMessage = 7,
        MatchSuccessMessage = 8,
        CommonMessage = 9
    }
}

namespace WeEngine.Message
{
    using WeEngine.Enum;

    public class WeMessage
    {
        public MessageType Type { get; set; }

        /// <summary>The play (running package) the message is about.</summary>
        public string RunningId { get; set; }

        public string Content { get; set; }

        /// <summary>Receiving client ids, "a@b" for several; null sends to the sender's own id.</summary>
        public string TargetClientId { get; set; }
    }
}

namespace WeEngine.ModelInfo
{
    public class SceneModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string _description { get; set; }

        public string Description => _description;
    }

    public class GuideModel
    {
        public string Name { get; set; }

        public string Content { get; set; }
    }

    public class TagScoreInfo
    {
        public string TagNo { get; set; }
        public decimal SystemScore { get; set; }
        public decimal CorrectionScore { get; set; }
        public decimal TotalScore { get; set; }
    }

    public class RoundScoreInfo
    {
        public int RoundIndex { get; set; }
        public decimal RoundScore { get; set; }
        public List<TagScoreInfo> TagScores { get; set; }

        /// <summary>"logId|…": the log whose operation this score answers.</summary>
        public string KeyWords { get; set; }
    }
}

namespace WeEngine.CommonDto
{
    /// <summary>A message client's broker settings, as the data centre gives them.</summary>
    public class MsgClientDto
    {
        public string AppId { get; set; }
        public string Name { get; set; }
        public string SecretKey { get; set; }
        public string ServerIp { get; set; }
        public int ServerPort { get; set; }
    }
}

namespace WeEngine.CommonDto.WeInfo
{
    public class WePackageDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class WePackageDetailDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class WePackageXmlDto
    {
        public string Id { get; set; }

        /// <summary>The package XML: Package, Round, Block, Flow, FlowNode and Scene elements, each with Id.</summary>
        public string Xml { get; set; }
    }
}
