namespace TalnoNo
{
    /// <summary>
    /// One step of a found path; next leads toward the destination.
    /// </summary>
    public class BreadCrumb
    {
        public Point position;
        public BreadCrumb next;
        public int cost;

        public BreadCrumb(Point position)
        {
            this.position = position;
        }
    }
}
