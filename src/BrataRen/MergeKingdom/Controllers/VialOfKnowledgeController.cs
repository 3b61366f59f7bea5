using BrataRen.MergeKingdom.Data;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// The vial of knowledge fills with each first discovery: the discovery effect rises from
    /// where it was made.
    /// </summary>
    public class VialOfKnowledgeController
    {
        private readonly ObjectFactory objectFactory;

        public VialOfKnowledgeController(ObjectFactory objectFactory)
        {
            this.objectFactory = objectFactory;
        }

        public void OnDiscoverItem(Vector3 position, ObjectDataVO objectData)
        {
            objectFactory.CreateParticleFX("discovery", position);
        }
    }
}
