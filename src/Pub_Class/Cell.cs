namespace Pub_Class
{
    /// <summary>
    /// 单元格位置（列、行）
    /// </summary>
    public class Cell
    {
        public int Col;
        public int Row;
    }
}
