/*
 * Holds the reply to the CT reset request; requiredTime defaults to 5 when the JSON omits it.
 */
using ClassLibrary;
using Newtonsoft.Json;

namespace MelraRel
{
    class RestartRequiredSecond
    {
        public int requiredTime { get; set; }

        public RestartRequiredSecond()
        {
            this.requiredTime = 5;
        }
    }

}
