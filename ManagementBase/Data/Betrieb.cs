/*
 * Holds a business record that pairs an integer Id with a Name.
 */
namespace ManagementBase.Data
{
    public class Betrieb
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
