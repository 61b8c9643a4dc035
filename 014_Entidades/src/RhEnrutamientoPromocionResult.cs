/*
 * Holds the outcome of a promotion step: a status text, a message, and counts of promoted,
 * duplicate and blocked records.
 */
namespace Entidades
{
    public class RhEnrutamientoPromocionResult
    {
        public string estado { get; set; }
        public string mensaje { get; set; }
        public int promovidas { get; set; }
        public int duplicadas { get; set; }
        public int bloqueadas { get; set; }
    }
}
