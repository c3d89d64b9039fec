using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.XPath;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Current WSDL Metadata
    /// </summary>
    public class ServiceMetadata: IXPathNavigable
    {
        private XPathDocument m_inner;
        private string        m_xml;
        private XmlNamespaceManager m_namespaces;
        /// <summary>
        /// Create ServiceMetadata from XML <c>string</c>
        /// </summary>
        /// <param name="serviceMetadataXML">XML string of wsdl metadata</param>
        public ServiceMetadata(string serviceMetadataXML)
        {
            // The raw text is kept so ToString returns exactly what was passed in, and the parsed
            // document is used for every query.
            XmlReader reader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(serviceMetadataXML)));
            m_xml = serviceMetadataXML;

            // The parsed document is read-only, so all later lookups run against this one snapshot
            // of the metadata.
            m_inner      = new XPathDocument(reader);
            // Every expression below is compiled against this manager, so the "wsdl" and "xs"
            // prefixes used in paths resolve only because they are registered here.
            m_namespaces = new XmlNamespaceManager(m_inner.CreateNavigator().NameTable);
            m_namespaces.AddNamespace("wsdl", "http://schemas.xmlsoap.org/wsdl/");
            m_namespaces.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
        }

        /// <summary>
        /// Returns string representing wsdl metadata
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_xml;
        }

        #region XPathExpressions
        /// <summary>
        /// Returns the <c>XPathExpression</c> for simpleType of the attribute of complexType with
        /// schema services1997 
        /// </summary>
        /// <param name="complexTypeXPath"><c>XPathExpression</c> of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns></returns>
        public XPathExpression AttributeSimpleTypeXPath(XPathExpression complexTypeXPath, string qualifiedAttributeName)
        {
            // A null or empty name gives a null expression rather than a path that matches
            // nothing.
            if(String.IsNullOrEmpty(qualifiedAttributeName)) return null;

            // The split is on the first dot only, so "a.b.c" gives ["a", "b.c"]. Each recursive
            // call consumes one segment until a single attribute name is left.
            string[] tokens = qualifiedAttributeName.Split(new char[] {'.'},2);
            XPathNavigator navigator = m_inner.CreateNavigator();
            StringBuilder xpath = new StringBuilder();

            XPathNodeIterator result = navigator.Select(complexTypeXPath);

            XPathExpression rv;
            // A single segment names an attribute directly on this complexType.
            if (tokens.Length == 1)
            {
                // An anonymous simpleType declared inside the attribute is tried first and used
                // when exactly one matches.
                rv = XPathExpression.Compile(complexTypeXPath.Expression + "/xs:attribute[@name='" + tokens[0] + "']/xs:simpleType", m_namespaces);
                result = navigator.Select(rv);
                if (result.Count == 1) return rv;

                // Otherwise the attribute must carry a type reference, and that name is looked up
                // among the schema's top-level simpleTypes.
                rv = XPathExpression.Compile(complexTypeXPath.Expression + "/xs:attribute[@name='" + tokens[0] + "']/@type", m_namespaces);
                result = navigator.Select(rv);
                // Missing or ambiguous type references give null.
                if (result.Count != 1) return null;

                result.MoveNext();
                rv = GetXPathExpression("/wsdl:definitions/wsdl:types/xs:schema/xs:simpleType[@name='" + result.Current.Value + "']");

                return rv;
            }
            
            rv = XPathExpression.Compile(complexTypeXPath.Expression + "/*/xs:element[@name='" + tokens[0] + "']", m_namespaces);
            result = navigator.Select(rv);
            if (result.Count != 1) return null;

            // An element with an inline complexType is descended into directly, and the rest of
            // the name is resolved inside it.
            rv = XPathExpression.Compile(rv.Expression + "/xs:complexType", m_namespaces);
            result = navigator.Select(rv);

            if (result.Count == 1) return AttributeSimpleTypeXPath(rv, tokens[1]);

            // Otherwise the element's type name is resolved to a top-level complexType, and the
            // rest of the name is resolved there.
            rv = XPathExpression.Compile(complexTypeXPath.Expression + "/*/xs:element[@name='" + tokens[0] + "']/@type", m_namespaces);
            result = navigator.Select(rv);
            if (result.Count != 1) return null;

            result.MoveNext();
            rv = GetXPathExpression("/wsdl:definitions/wsdl:types/xs:schema/xs:complexType[@name='" + result.Current.Value + "']");

            return AttributeSimpleTypeXPath(rv, tokens[1]);
        }

        /// <summary>
        /// Returns the <c>XPathExpression</c> for wsdl metadata for schema metadataType_trex schema. 
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="complexTypeXPath"><c>XPathExpression</c> of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <param name="unit">unit of value (in) or (out)</param>
        /// <param name="attr">attribute name of metadata ("max" or "min" or "default")</param>
        /// <returns></returns>
        public XPathExpression AttributeMetadataXPath(XPathExpression complexTypeXPath, string qualifiedAttributeName, string unit, string attr)
        {
            if (String.IsNullOrEmpty(qualifiedAttributeName)) return null;

            string[] tokens = qualifiedAttributeName.Split(new char[] { '.' }, 2);
            XPathNavigator navigator = m_inner.CreateNavigator();
            StringBuilder xpath = new StringBuilder();

            XPathNodeIterator result = navigator.Select(complexTypeXPath);

            XPathExpression rv;

            // Unlike the multi-segment branch, this one does not check that anything matches, so
            // callers must handle an empty selection.
            if (tokens.Length == 1)
            {
                rv = XPathExpression.Compile(complexTypeXPath.Expression + "/xs:attribute[@name='" + tokens[0] + "']/xs:annotation/xs:appinfo/wsdl:metadata", m_namespaces);
                StringBuilder path = new StringBuilder(rv.Expression);

                // The unit filter and the attribute step are optional. For example, "Temp" with
                // unit "C" and attr "max" ends in ".../wsdl:metadata[@unit='C']/@max". With both
                // null, the path selects the metadata elements themselves.
                if (!string.IsNullOrEmpty(unit))
                {
                    path.Append("[@unit='");
                    path.Append(unit);
                    path.Append("']");
                }

                if (!string.IsNullOrEmpty(attr))
                {
                    path.Append("/@");
                    path.Append(attr);
                }

                return XPathExpression.Compile(path.ToString(), m_namespaces);
            }

            // This follows the same element and complexType descent as AttributeSimpleTypeXPath,
            // so a dotted name resolves the same way in both methods.
            rv = XPathExpression.Compile(complexTypeXPath.Expression + "/*/xs:element[@name='" + tokens[0] + "']", m_namespaces);
            result = navigator.Select(rv);
            // A missing or duplicated element gives null instead of a compiled path.
            if (result.Count != 1) return null;

            rv = XPathExpression.Compile(rv.Expression + "/xs:complexType", m_namespaces);
            result = navigator.Select(rv);

            if (result.Count == 1) return AttributeMetadataXPath(rv, tokens[1], unit, attr);

            rv = XPathExpression.Compile(complexTypeXPath.Expression + "/*/xs:element[@name='" + tokens[0] + "']/@type", m_namespaces);
            result = navigator.Select(rv);
            if (result.Count != 1) return null;

            result.MoveNext();
            rv = GetXPathExpression("/wsdl:definitions/wsdl:types/xs:schema/xs:complexType[@name='" + result.Current.Value + "']");

            return AttributeMetadataXPath(rv, tokens[1], unit, attr);
        }

        /// <summary>
        /// Compiles the given <c>String</c> as xPath expression.
        /// </summary>
        /// <param name="xpath"><c>String</c> containing the xpath</param>
        /// <returns><c>XPathExpression</c> representing the given <c>String</c></returns>
        public XPathExpression GetXPathExpression(string xpath)
        {
            // The constructor always sets the manager, so null comes back only if that step did
            // not finish.
            if (m_namespaces != null)
                return XPathExpression.Compile(xpath, m_namespaces);
            return null;
        }

        /// <summary>
        /// Compiles the given <c>StringBuilder</c> as xPath expression.
        /// </summary>
        /// <param name="xpath"><c>StringBuilder</c> containing the xpath</param>
        /// <returns><c>XPathExpression</c> representing the given <c>StringBuilder</c></returns>
        public XPathExpression GetXPathExpression(StringBuilder xpath)
        {
            return GetXPathExpression(xpath.ToString());
        }

        /// <summary>
        /// Returns the <c>XPathExpression</c> for wsdl metadata for schema the attribute of complexType with
        /// schema services1997. Provided type name assumed to be a child of complexTypes
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="typeName"></param>
        /// <param name="qualifiedAttributeName"></param>
        /// <returns></returns>
        public XPathExpression AttributeSimpleTypeXPath(string typeName, string qualifiedAttributeName)
        {
            // The type name is placed in the path as given and has to match a top-level
            // complexType's name exactly.
            return AttributeSimpleTypeXPath(GetXPathExpression("/wsdl:definitions/wsdl:types/xs:schema/xs:complexType[@name='" + typeName + "']"), qualifiedAttributeName);
        }

        /// <summary>
        /// Returns the <c>XPathExpression</c> for wsdl metadata for schema metadataType_trex schema. Provided type name assumed to be a child of complexTypes
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <param name="unit">unit of value (in) or (out)</param>
        /// <param name="attr">attribute name of metadata ("max" or "min" or "default")</param>
        /// <returns></returns>
        public XPathExpression AttributeMetadataXPath(string typeName, string qualifiedAttributeName, string unit, string attr)
        {
            return AttributeMetadataXPath(GetXPathExpression("/wsdl:definitions/wsdl:types/xs:schema/xs:complexType[@name='" + typeName + "']"), qualifiedAttributeName, unit, attr);
        }
        /// <summary>
        /// Returns the <c>XPathExpression</c> for wsdl metadata for schema metadataType_trex schema. Provided type name assumed to be a child of complexTypes
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns></returns>
        public XPathExpression AttributeMetadataXPath(string typeName, string qualifiedAttributeName)
        {
            return AttributeMetadataXPath(typeName, qualifiedAttributeName, null, null);
        }

        /// <summary>
        /// Returns the <c>XPathExpression</c> for wsdl metadata for schema datatypes schema. Provided type name assumed to be a child of simpleTypes
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="typeName">Name of simpleType</param>
        /// <param name="enumerationName">Name of enumeration</param>
        /// <param name="attr">attribute name of metadata</param>
        /// <returns></returns>
        public XPathExpression EnumerationMetadataXPath(string typeName, string enumerationName, string attr)
        {
            // The enumeration is matched on its value text, and attr picks which metadata
            // attribute to return.
            return 
                XPathExpression.Compile(
                string.Format("/wsdl:definitions/wsdl:types/xs:schema/xs:simpleType[@name='{0}']/xs:restriction/xs:enumeration[@value='{1}']/xs:annotation/xs:appinfo/metadata/@{2}", typeName, enumerationName, attr), m_namespaces);
        }

        #endregion

        #region XPathNodeIterators

        public XPathNodeIterator EnumerationMetadata(string typeName, string enumerationName, string attr)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            XPathExpression exp = EnumerationMetadataXPath(typeName, enumerationName, attr);
            return nav.Select(exp);

        }

        public CounterType CounterType(CounterSelector sel)
        {
            // Counter details are stored as metadata on the matching CounterSelector enumeration
            // value, and the enum's ToString text is its key.
            XPathNodeIterator iter = EnumerationMetadata("CounterSelector", sel.ToString(), "type");
            if (null == iter)
                throw new MissingServiceMetadataException();

            // Exactly one match is required. Both none and several are treated as missing
            // metadata.
            if (iter.Count == 1)
            {
                iter.MoveNext();
                // MoveNext is needed first because an iterator starts before its first node.
                return (CounterType)iter.Current.Value;
            }
            throw new MissingServiceMetadataException();
        }

        public CounterClass CounterClass(CounterSelector sel)
        {
            // This is the same lookup as CounterType, but it reads the "class" metadata attribute.
            XPathNodeIterator iter = EnumerationMetadata("CounterSelector", sel.ToString(), "class");
            if (null == iter)
                throw new MissingServiceMetadataException();

            if (iter.Count == 1)
            {
                iter.MoveNext();
                return (CounterClass)iter.Current.Value;
            }
            throw new MissingServiceMetadataException();
        }


        /// <summary>
        /// Dynamically looks up the wsdl metadata for the given values.
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <param name="unit">unit of value (in) or (out)</param> 
        /// <param name="attr">attribute name of metadata ("max" or "min" or "default")</param>
        /// <returns><c>XPathNodeIterator</c> to the Metadata.</returns>
        public XPathNodeIterator AttributeMetadata(string typeName, string qualifiedAttributeName, string unit, string attr)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            XPathExpression exp = AttributeMetadataXPath(typeName, qualifiedAttributeName, unit, attr);
            return nav.Select(exp);
        }

        /// <summary>
        /// Dynamically looks up the wsdl metadata for the given values.
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns><c>XPathNodeIterator</c> to the Metadata.</returns>
        public XPathNodeIterator AttributeSimpleType(string typeName, string qualifiedAttributeName)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            XPathExpression exp = AttributeSimpleTypeXPath(typeName, qualifiedAttributeName);
            return nav.Select(exp);
        }

        #endregion
        #region Non-Normalized Data
        /// <summary>
        /// Returns the dynamic lookup for the upper bounds of a non-normalized value (no unit)
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <param name="unit">unit of value (in) or (out)</param>
        /// <returns><c>String</c> representing the upper bounds defined in the wsdl</returns>
        public string UpperBound(string typeName, string qualifiedAttributeName, string unit)
        {
            // Exactly one "max" is accepted. When no unit is given, several unit-specific entries
            // make the result ambiguous, and this counts as missing metadata.
            XPathNodeIterator result = AttributeMetadata(typeName, qualifiedAttributeName, unit, "max");
            if (null == result)
                throw new MissingServiceMetadataException();

            if (result.Count == 1)
            {
                result.MoveNext(); // must be moved to first element

                return result.Current.Value;
            }
            else
                throw new MissingServiceMetadataException();
        }

        /// <summary>
        /// Returns the dynamic lookup for the upper bounds of a non-normalized value
        /// </summary>
        /// <remarks>
        /// Provde a null for any parameters that aren't neccessary
        /// </remarks>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns><c>String</c> representing the upper bounds defined in the wsdl</returns>
        public string UpperBound(string typeName, string qualifiedAttributeName)
        {
            try
            {
                // The annotated metadata is tried first, and the schema facet is the fallback.
                return UpperBound(typeName, qualifiedAttributeName, null);
            }
            catch (MissingServiceMetadataException)
            {
                // Fallback: the attribute's simpleType is read for an
                // xs:restriction/xs:maxInclusive facet.
                XPathNodeIterator result = AttributeSimpleType(typeName, qualifiedAttributeName);

                // MoveToChild moves the iterator's current navigator in place, so each step in the
                // chain goes one level deeper. The order restriction then maxInclusive matters.
                if (result.Count == 1 && result.MoveNext() && 
                    result.Current.MoveToChild("restriction", "http://www.w3.org/2001/XMLSchema") && 
                    result.Current.MoveToChild("maxInclusive", "http://www.w3.org/2001/XMLSchema"))
                {
                    result = result.Current.Select("./@value");
                    if (result.Count == 1 && result.MoveNext())
                        return result.Current.Value;
                }

                // A bare throw rethrows the original missing-metadata exception when the facet is
                // also absent.
                throw;
            }
        }

        /// <summary>
        /// Returns the dynamic lookup for the lower bounds 
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <param name="unit">unit of value (in) or (out)</param>
        /// <returns><c>String</c> representing the lower bounds defined in the wsdl</returns>
        public string LowerBound(string typeName, string qualifiedAttributeName, string unit)
        {
            XPathNodeIterator result = AttributeMetadata(typeName, qualifiedAttributeName, unit, "min");
            // As with UpperBound, exactly one "min" is required, and anything else counts as
            // missing metadata.
            if(null != result && result.Count == 1)
            {
                result.MoveNext(); // must be moved to first element

                return result.Current.Value;
            }
            else
                throw new MissingServiceMetadataException();
        }


        /// <summary>
        /// Returns the dynamic lookup for the lower bounds 
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns><c>String</c> representing the lower bounds defined in the wsdl</returns>
        public string LowerBound(string typeName, string qualifiedAttributeName)
        {
            try
            {
                 // The metadata "min" is tried first, and an xs:minInclusive facet is the
                 // fallback.
                 return LowerBound(typeName, qualifiedAttributeName, null);
            }
            catch (MissingServiceMetadataException)
            {
                XPathNodeIterator result = AttributeSimpleType(typeName, qualifiedAttributeName);

                // The same in-place navigation as UpperBound is used here, ending on minInclusive.
                if (result.Count == 1 && result.MoveNext() && 
                    result.Current.MoveToChild("restriction", "http://www.w3.org/2001/XMLSchema") && 
                    result.Current.MoveToChild("minInclusive", "http://www.w3.org/2001/XMLSchema"))
                {
                    result = result.Current.Select("./@value");
                    if (result.Count == 1 && result.MoveNext())
                        return result.Current.Value;
                }

                throw;
            }
        }

        /// <summary>
        /// Returns the dynamic lookup for the default value in the wsdl
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <param name="unit">unit of value (in) or (out)</param>
        /// <returns><c>String</c> representing the default value defined in the wsdl</returns>
        public string DefaultValue(string typeName, string qualifiedAttributeName, string unit)
        {
            // Exactly one "default" entry must match the optional unit filter.
            XPathNodeIterator result = AttributeMetadata(typeName, qualifiedAttributeName, unit, "default");
            if (null == result)
                throw new MissingServiceMetadataException();

            if (result.Count == 1)
            {
                result.MoveNext(); // must be moved to first element

                return result.Current.Value;
            }
            else
                throw new MissingServiceMetadataException();
        }

        /// <summary>
        /// Returns the dynamic lookup for the default value in the wsdl
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns><c>String</c> representing the default value defined in the wsdl</returns>
        public string DefaultValue(string typeName, string qualifiedAttributeName)
        {
            // With no unit filter, a default listed for more than one unit raises
            // MissingServiceMetadataException.
            return DefaultValue(typeName, qualifiedAttributeName, null);
        }

        /// <summary>
        /// Returns a dynamic lookup of an <c>Array</c> of the units associated to the qualifiedAttributeName
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns><c>Array</c> of unit <c>Strings</c></returns>
        public string[] Units(string typeName, string qualifiedAttributeName)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            // Without unit or attr, every metadata element of the attribute is selected.
            XPathExpression exp = AttributeMetadataXPath(typeName, qualifiedAttributeName, null, null);
            XPathNodeIterator iter = nav.Select(exp);
            List<string> rv = new List<string>();

            // Units come back in document order. Entries without a unit are skipped, and no
            // metadata gives an empty array.
            while(iter.MoveNext())
            {
                XPathNodeIterator unitIter = iter.Current.Select("@unit");
                while(unitIter.MoveNext())
                    rv.Add(unitIter.Current.Value);
            }

            return rv.ToArray();
        }

        /// <summary>
        /// Returns if the given operation is actually supported by the driver
        /// </summary>
        /// <param name="operation">Name of operation</param>
        /// <returns></returns>
        public bool IsOperationSupported(string operation)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            // The operation name is matched exactly against operations of the LanteNor portType.
            XPathExpression exp = XPathExpression.Compile("/wsdl:definitions/wsdl:portType[@name='LanteNor']/" +
                "wsdl:operation[@name='" + operation + "']", m_namespaces);

            // Any error while evaluating is reported as unsupported rather than raised.
            try
            {
                XPathNodeIterator it = nav.Select(exp);

                if (it.MoveNext())
                    return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the default unit of a given symbol
        /// </summary>
        /// <param name="typeName">Name of complexType</param>
        /// <param name="qualifiedAttributeName">Qualified name of attribute, otherwise first attribute will be matched</param>
        /// <returns><c>String</c> unit symbol</returns>
        public string DefaultUnit(string typeName, string qualifiedAttributeName)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            XPathExpression exp = AttributeMetadataXPath(typeName, qualifiedAttributeName, null, null);
            XPathNodeIterator iter = nav.Select(exp);

            // The first unit in document order is taken as the default, so reordering metadata
            // entries in the description changes the result.
            while (iter.MoveNext())
            {
                XPathNodeIterator unitIter = iter.Current.Select("@unit");
                while (unitIter.MoveNext())
                    return unitIter.Current.Value;
            }

            // This is reached only when no metadata entry has a unit.
            throw new MissingServiceMetadataException();
        }

        /// <summary>
        /// Returns a dynamic lookup of an <c>Array</c> of the units associated to the qualifiedAttributeName
        /// </summary>
        /// <param name="typeName">Name of enumerated type</param>
        /// <returns><c>Array</c> of unit <c>Strings</c></returns>
        public string[] EnumeratedValues(string typeName)
        {
            XPathNavigator nav = m_inner.CreateNavigator();
            // A separate manager is built on the navigator's name table and given the same
            // prefixes as the shared one.
            XmlNamespaceManager namespaces = new XmlNamespaceManager(nav.NameTable);
            StringBuilder xpath = new StringBuilder("/wsdl:definitions/wsdl:types/xs:schema/xs:simpleType[@name='");
            List<string> rv = new List<string>();

            namespaces.AddNamespace("wsdl", "http://schemas.xmlsoap.org/wsdl/");
            namespaces.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");

            xpath.Append(typeName);
            // "descendant" finds enumerations at any depth under the simpleType. An unknown type
            // name gives an empty array.
            xpath.Append("']/descendant::xs:enumeration/@value");
            XPathExpression exp = XPathExpression.Compile(xpath.ToString(), namespaces);

            XPathNodeIterator iter = nav.Select(exp);

            while (iter.MoveNext())
                rv.Add(iter.Current.Value);

            return rv.ToArray();
        }

        #endregion
        #region OtherMethods
        /// <summary>
        /// Returns an <c>XPathNavigator</c> of this <c>XML</c> Document
        /// </summary>
        /// <returns><c>XPathNavigator</c></returns>
        public XPathNavigator CreateNavigator()
        {
            // Each call returns a new navigator, so callers can move it without affecting other
            // lookups.
            return m_inner.CreateNavigator();
        }
        #endregion
    }
}
