namespace DataLayer.Dtos.FileDto
{
    public class RemovePassengerDto
    {
        public int Index { get; set; }
    }
}
