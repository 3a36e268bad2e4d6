/*
 * Lets an object fill its own state from an XML node.
 */
using System.Xml;

namespace Rendario.Applications.SAL.Infrastructure
{
    public interface IDeserialize
    {
        void Deserialize(XmlNode node);
    }
}
