/*
 * Holds a validation outcome as a success flag plus a list of error messages.
 */
using System.Collections.Generic;

namespace Entidades.Contracts.Dtos
{
    public class ValidacionResultadoDto
    {
        public bool EsExitoso { get; set; }
        /// <summary>
        /// Starts as an empty list, so a fresh instance can take messages without a null check
        /// unless a caller assigns null through the setter.
        /// </summary>
        public List<string> MensajesError { get; set; } = new List<string>();
    }
}
