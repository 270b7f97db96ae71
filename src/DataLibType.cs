namespace WeOnlineApp
{
    /// <summary>
    /// Numbering starts at 1, so default(DataLibType), which is 0, matches no named kind.
    /// </summary>
    public enum DataLibType
    {
        /// <summary>
        /// 应急演练营地
        /// </summary>
        Camp=1,

        /// <summary>
        /// 应急演练
        /// </summary>
        CampPlay=2,


        /// <summary>
        /// 科目分类信息
        /// </summary>
        SubjectCategoryInfo = 3,

        /// <summary>
        /// 试题库
        /// </summary>
        Question=4,


        /// <summary>
        /// 附件
        /// </summary>
        Attach=5,


    }


   
}
