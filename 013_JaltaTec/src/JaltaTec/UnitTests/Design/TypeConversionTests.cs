/*
 * Tests conversions between DynamicObject and the native Person and Address classes, and the
 * SelveNo.IsAssignableFrom rules. A DynamicObject is built from DataPair name and value entries,
 * and its NativeTypeName may give a .NET type's full name. Most cases register Person and Address
 * through TypeUtilities.RegisterNativeType and build a DynamicObject or array by hand. They pass
 * it through one SelveNo entry point (EnsureClientSideData, ChangeType, ToObject or ToObject<T>)
 * and check the result with FrameworkUnitTestAssertion. The assignability cases wrap Type values
 * in QuameVex and pass the target first and the source second. One case creates, reads back and
 * deletes a stored data structure and its database table, so it touches persisted state shared
 * beyond this class.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities;
using TorveNor.Design;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;


namespace JaltaTec.UnitTests.Design
{
    /// <summary>
    /// The class holds no fields. Every method sets up its own input and its own type
    /// registrations, so no case depends on another having run first.
    /// </summary>
    public class TypeConversionTests : IUnitTest
    {
        /// <summary>
        /// Checks that EnsureClientSideData turns a native Address value held in a DataPair into a
        /// DynamicObject. The input is Name="John", Address=new Address{City="Norfolk"} and
        /// CoolPerson=true. The Address pair's OutputValue must be exactly a DynamicObject, since
        /// the check compares GetType, and its first pair must be City with OutputValue "Norfolk".
        /// </summary>
        public void EnsureClientData()
        {
            // Person and Address are registered before any conversion. The full names written into
            // NativeTypeName below, and the nested Address value, then refer to registered native
            // types.
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            DynamicObject obj = new DynamicObject();
            // NativeTypeName holds the namespace-qualified full name of the registered type. Every
            // typed DynamicObject in this class uses this same string form.
            obj.NativeTypeName = typeof(Person).FullName;
            obj.Data = new DataPair[] {
                new DataPair("Name", "John"),
                new DataPair("Address", new Address() { City = "Norfolk" }),
                new DataPair("CoolPerson", true)
            };

            // The result is cast directly to DynamicObject, so any other return type throws here
            // instead of failing an assertion. All reads below go through OutputValue, not the
            // value passed to the DataPair constructor.
            DynamicObject result = (DynamicObject)SelveNo.EnsureClientSideData(obj); ;
            FrameworkUnitTestAssertion.Assert(result.Data != null, "Processed Object is Null");

            // FirstOrDefault returns null when no pair has that exact, case-sensitive name, and
            // the next assertion reports that case.
            DataPair addressDataPair = result.Data.FirstOrDefault(dp => dp.Name == "Address");
            FrameworkUnitTestAssertion.Assert(addressDataPair != null, "Address DataPair not found");
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue != null, "Address DataPair Output Value");
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue.GetType() == typeof(DynamicObject), "Address DataPair Output Value as not been converted to Dynamic Object");
            // Indexing Data[0] assumes the converted Address lists City first. A different member
            // order would fail this check even if City were present further on.
            FrameworkUnitTestAssertion.Assert(((DynamicObject)addressDataPair.OutputValue).Data[0].Name == "City", "Data in Address Dynamic Object is incorrect");
            FrameworkUnitTestAssertion.Assert(((DynamicObject)addressDataPair.OutputValue).Data[0].OutputValue as string == "Norfolk", "Data in Address Dynamic Object is incorrect");
        }

        /// <summary>
        /// Builds the same input and asserts the same outcome as EnsureClientData. John, with a
        /// native Address in Norfolk and CoolPerson true, must come back with the Address pair as a
        /// DynamicObject whose first pair is City = "Norfolk".
        /// </summary>
        public void EnsureClientWhenDynamicObjectHasServerOnlyMembers()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            DynamicObject obj = new DynamicObject();
            obj.NativeTypeName = typeof(Person).FullName;
            obj.Data = new DataPair[] {
                new DataPair("Name", "John"),
                new DataPair("Address", new Address() { City = "Norfolk" }),
                new DataPair("CoolPerson", true)
            };

            DynamicObject result = (DynamicObject)SelveNo.EnsureClientSideData(obj); ;
            FrameworkUnitTestAssertion.Assert(result.Data != null, "Processed Object is Null");

            DataPair addressDataPair = result.Data.FirstOrDefault(dp => dp.Name == "Address");
            FrameworkUnitTestAssertion.Assert(addressDataPair != null, "Address DataPair not found");
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue != null, "Address DataPair Output Value");
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue.GetType() == typeof(DynamicObject), "Address DataPair Output Value as not been converted to Dynamic Object");
            FrameworkUnitTestAssertion.Assert(((DynamicObject)addressDataPair.OutputValue).Data[0].Name == "City", "Data in Address Dynamic Object is incorrect");
            FrameworkUnitTestAssertion.Assert(((DynamicObject)addressDataPair.OutputValue).Data[0].OutputValue as string == "Norfolk", "Data in Address Dynamic Object is incorrect");
        }

        /// <summary>
        /// Checks array handling. An Address[] of two items (Norfolk, Mumbai) under Addresses must
        /// come back as a DynamicObject[] of length 2. Only the first element is inspected, so the
        /// value "Mumbai" in the second item is not verified.
        /// </summary>
        public void EnsureClientWithArrays()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            DynamicObject obj = new DynamicObject();
            obj.NativeTypeName = typeof(Person).FullName;
            obj.Data = new DataPair[] {
                new DataPair("Name", "John"),                
                new DataPair("Addresses", new Address[] {
                    new Address() { City = "Norfolk" },
                    new Address() { City = "Mumbai" }
                })
            };

            DynamicObject result = (DynamicObject)SelveNo.EnsureClientSideData(obj); ;
            FrameworkUnitTestAssertion.Assert(result.Data != null, "Processed Object is Null");

            DataPair addressDataPair = result.Data.FirstOrDefault(dp => dp.Name == "Addresses");
            FrameworkUnitTestAssertion.Assert(addressDataPair != null, "Addresses DataPair not found");
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue != null, "Addresses DataPair Output Value");
            // The type check is exact against typeof(DynamicObject[]), so an object[] holding
            // DynamicObject items would not pass.
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue.GetType() == typeof(DynamicObject[]), "Addresses DataPair Output Value as not been converted to Dynamic Object");
            FrameworkUnitTestAssertion.Assert(((DynamicObject[])addressDataPair.OutputValue).Length == 2, "Addresses Data Pair output value does not have the correct no of items");
            // Item 0 must hold City = "Norfolk", the first element of the source array, so element
            // order is checked at index 0 only.
            FrameworkUnitTestAssertion.Assert(((DynamicObject[])addressDataPair.OutputValue)[0].Data[0].Name == "City", "Value of the First Array Item is incorrect");
            FrameworkUnitTestAssertion.Assert(((DynamicObject[])addressDataPair.OutputValue)[0].Data[0].OutputValue as string == "Norfolk", "Value of the First Array Item is incorrect");
        }

        

        /// <summary>
        /// Here the nested values are already DynamicObject instances carrying Address's full name,
        /// once as an array of two and once as a single Address pair. The array must remain a
        /// DynamicObject[] of length 2 whose first item has City = "SS". The single Address pair is
        /// built but never asserted on.
        /// </summary>
        public void EnsureClientWithArraysOfDynamicObjects()
        {

            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            DynamicObject obj = new DynamicObject();
            obj.NativeTypeName = typeof(Person).FullName;
            obj.Data = new DataPair[] {
                new DataPair("Name", "Carl"),                
                new DataPair("Addresses", new DynamicObject[]{
                    new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} },
                    new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} }
                }),
                new DataPair("Address", new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS") }})
            };
            
            DynamicObject result = (DynamicObject)SelveNo.EnsureClientSideData(obj);
            FrameworkUnitTestAssertion.Assert(result.Data != null, "Processed Object is Null");


            DataPair addressDataPair = result.Data.FirstOrDefault(dp => dp.Name == "Addresses");
            FrameworkUnitTestAssertion.Assert(addressDataPair != null, "Addresses DataPair not found");
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue != null, "Addresses DataPair Output Value");
            // The input items were already DynamicObject, so this checks that the array keeps its
            // DynamicObject[] element type after processing.
            FrameworkUnitTestAssertion.Assert(addressDataPair.OutputValue.GetType() == typeof(DynamicObject[]), "Addresses DataPair Output Value as not been converted to Dynamic Object");
            FrameworkUnitTestAssertion.Assert(((DynamicObject[])addressDataPair.OutputValue).Length == 2, "Addresses Data Pair output value does not have the correct no of items");
            FrameworkUnitTestAssertion.Assert(((DynamicObject[])addressDataPair.OutputValue)[0].Data[0].Name == "City", "Value of the First Array Item is incorrect");
            FrameworkUnitTestAssertion.Assert(((DynamicObject[])addressDataPair.OutputValue)[0].Data[0].OutputValue as string == "SS", "Value of the First Array Item is incorrect");

        }


        public void ComplexTypeToDynamicObject()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("missing test");

            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            Person john = new Person();
            john.Name = "John";
            john.Address = new Address() { City = "Mumbai" };
            john.CoolPerson = true;
        }

        public void ComplexTypeToDynamicObjectWithDefinition()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("missing test");
        }

        public void DynamicObjectToComplexTypeWithDefinition()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("missing test");
        }

        /// <summary>
        /// Converts to Person through ChangeType in two passes. In the first pass, Name, Addresses
        /// and Address are all null, and both Address and Addresses on the result must stay null.
        /// In the second pass, Addresses is a zero-length DynamicObject[], which must become a
        /// non-null Person.Addresses of length 0, so null and empty stay distinct.
        /// </summary>
        public void DynamicObjectToComplexTypeWithNulls()
        {
            /*Ensure that null values do not break the empty values
             * Those should be left alone*/

            //starting off with registering the types so we can use native types
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //first scenario has the child objects set to null but the known dynamic object
            DynamicObject original = new DynamicObject()
            {
                NativeTypeName = typeof(Person).FullName,
                Data = new DataPair[]
                {
                        new DataPair("Name",null),
                        new DataPair("Addresses", null),
                        new DataPair("Address", null)
                }
            };
            // The QuameVex built from typeof(Person) names the target type. The explicit cast
            // throws if ChangeType returns an object that is not a Person.
            Person result = (Person)SelveNo.ChangeType(original, new QuameVex(typeof(Person)));

            FrameworkUnitTestAssertion.Assert(result != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(result is Person, "should be person");
            FrameworkUnitTestAssertion.Assert((result as Person).Address == null, "should not have address");
            FrameworkUnitTestAssertion.Assert((result as Person).Addresses == null, "should not have addresses");

            //second scenario has addresses as an empty array with the child objects set to null but the known dynamic object
            original = new DynamicObject()
            {
                NativeTypeName = typeof(Person).FullName,
                Data = new DataPair[]
                {
                        new DataPair("Name",null),
                        new DataPair("Addresses", new DynamicObject[0]),
                        new DataPair("Address",null)
                }
            };
            // original is reassigned and converted again. The registrations made at the top of the
            // method still apply, and nothing is registered again between the passes.
            result = (Person)SelveNo.ChangeType(original, new QuameVex(typeof(Person)));

            FrameworkUnitTestAssertion.Assert(result != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(result is Person, "should be person");
            FrameworkUnitTestAssertion.Assert((result as Person).Address == null, "should not have address");
            // These asserts separate the empty-array pass from the null pass: Addresses must now
            // exist and have Length 0.
            FrameworkUnitTestAssertion.Assert((result as Person).Addresses != null, "should have addresses");
            FrameworkUnitTestAssertion.Assert((result as Person).Addresses.Length == 0, "should not have data in addresses");
            
        }

        public void DynamicObjectToComplexTypeWithInvalidConversions()
        {
            //bugId: #37106

            FrameworkUnitTestAssertion.AssertTestMissing("missing test");
        }

        /// <summary>
        /// Uses the non-generic ToObject with only the DynamicObject, so the target type comes from
        /// NativeTypeName. That name is set on the root (Person) and on every nested Address.
        /// Expected: Address.City == "SS" and a non-empty Addresses whose first City is "SS".
        /// </summary>
        public void DynamicObjectToComplexTypeWithBuiltInType()
        {

            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as an object
            DynamicObject orig = new DynamicObject()
            {
                NativeTypeName = typeof(Person).FullName,
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };


            // The result is typed as object. The assertions below reach Person members through 'as
            // Person', after first checking 'is Person'.
            object person = SelveNo.ToObject(orig);

            FrameworkUnitTestAssertion.Assert(person != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(person is Person, "should be person");
            FrameworkUnitTestAssertion.Assert((person as Person).Address != null, "should have address");
            FrameworkUnitTestAssertion.Assert((person as Person).Address.City == "SS", "should have address that is filled in");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses != null, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses.Length != 0, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses[0].City == "SS", "should should be filled in");
        }

        /// <summary>
        /// Same shape as the previous case, but with no NativeTypeName at any level. The type comes
        /// only from the generic argument of ToObject&lt;Person&gt;, so the nested Address and
        /// Addresses items get no type name from the input. The expected values are unchanged: City
        /// "SS" on the single Address and on Addresses[0].
        /// </summary>
        public void DynamicObjectToComplexTypeWithTypeHelper()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as an object
            DynamicObject orig = new DynamicObject()
            {
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };

            // The generic form returns Person directly, so no cast is needed. The 'is Person'
            // assertion below then holds whenever person is non-null.
            Person person = SelveNo.ToObject<Person>(orig);

            FrameworkUnitTestAssertion.Assert(person != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(person is Person, "should be person");
            FrameworkUnitTestAssertion.Assert((person as Person).Address != null, "should have address");
            FrameworkUnitTestAssertion.Assert((person as Person).Address.City == "SS", "should have address that is filled in");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses != null, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses.Length != 0, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses[0].City == "SS", "should should be filled in");
        }

        /// <summary>
        /// Uses the same untyped input as DynamicObjectToComplexTypeWithTypeHelper, but calls the
        /// non-generic ToObject, which receives no type from any source. The case passes only if
        /// that call throws.
        /// </summary>
        public void DynamicObjectToComplexTypeWithTypeHelperShouldFail()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as an object
            DynamicObject orig = new DynamicObject()
            {
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };

            // Any exception type counts as the expected failure and ends the case by returning
            // from the catch block.
            try
            {
                object person = SelveNo.ToObject(orig);
            }
            catch (Exception)
            {
                return;
            }

            // Reached only when ToObject returned normally; AssertAlways then reports that the
            // expected failure did not happen.
            FrameworkUnitTestAssertion.AssertAlways("Should have failed with no type defined");
        }

        /// <summary>
        /// Untyped input again, converted this time with ChangeType and a QuameVex for Person,
        /// which supplies the root type that the non-generic ToObject lacked. The nested items
        /// carry no type names, yet Address and Addresses[0] must still come back with City "SS".
        /// </summary>
        public void DynamicObjectToComplexTypeWithoutTypes()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as an object - without types specified, just in case that was an issue. It wasn't though
            DynamicObject orig = new DynamicObject()
            {
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };

            object person = SelveNo.ChangeType(orig, new QuameVex(typeof(Person)));

            FrameworkUnitTestAssertion.Assert(person != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(person is Person, "should be person");
            FrameworkUnitTestAssertion.Assert((person as Person).Address != null, "should have address");
            FrameworkUnitTestAssertion.Assert((person as Person).Address.City == "SS", "should have address that is filled in");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses != null, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses.Length != 0, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses[0].City == "SS", "should should be filled in");
        }

        

        /// <summary>
        /// Fully typed input, with NativeTypeName on the root and on every nested object, converted
        /// through ChangeType with an explicit Person QuameVex. The target type is therefore given
        /// twice, and both sources agree.
        /// </summary>
        public void DynamicObjectToComplexType()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as a DecisionsType
            DynamicObject orig = new DynamicObject()
            {
                NativeTypeName = typeof(Person).FullName,
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };

            object person = SelveNo.ChangeType(orig, new QuameVex(typeof(Person)));


            FrameworkUnitTestAssertion.Assert(person != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(person is Person, "should be person");

            FrameworkUnitTestAssertion.Assert((person as Person).Address != null, "should have address");
            FrameworkUnitTestAssertion.Assert((person as Person).Address.City == "SS", "should have address that is filled in");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses != null, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses.Length != 0, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses[0].City == "SS", "should should be filled in");
        }


        /// <summary>
        /// Array conversion of untyped items. ChangeType is called with a Person QuameVex and two
        /// true flags and must return an Array of length 3 whose item 0 is a Person. Only the type
        /// of item 0 is checked; the other items and all field values are not.
        /// </summary>
        public void DynamicObjectToComplexTypeWithoutTypesArray()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as an object
            DynamicObject orig = new DynamicObject()
            {
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };

            // The three slots all reference one DynamicObject instance, so the expected length of
            // 3 counts slots, not distinct source objects.
            DynamicObject[] orig2 = new DynamicObject[] { orig, orig, orig };
            // Both array cases pass true for the two boolean arguments. The asserts below show
            // that this call returns an Array for a DynamicObject[] input when Person is given as
            // the type.
            object persons = SelveNo.ChangeType(orig2, new QuameVex(typeof(Person)), true, true);

            FrameworkUnitTestAssertion.Assert(persons != null, "no object produced");
            // 'is Array' accepts any array type, so this line does not fix the element type.
            // Person is checked only through GetValue(0).
            FrameworkUnitTestAssertion.Assert(persons is Array, "should be an array");
            FrameworkUnitTestAssertion.Assert((persons as Array).Length == 3, "should have 3 items");
            FrameworkUnitTestAssertion.Assert((persons as Array).GetValue(0) is Person, "first item should be a person");
        }

        /// <summary>
        /// Typed counterpart of the previous case: the root and nested objects carry
        /// NativeTypeName. The same three-slot array must convert to an Array of 3 with a Person at
        /// index 0.
        /// </summary>
        public void DynamicObjectToComplexTypeArray()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            DynamicObject orig = new DynamicObject()
            {
                NativeTypeName = typeof(Person).FullName,
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} },
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS")} }
                    }),
                    new DataPair("Address", new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS") }})
                }
            };

            DynamicObject[] orig2 = new DynamicObject[] { orig, orig, orig };
            object persons = SelveNo.ChangeType(orig2, new QuameVex(typeof(Person)), true, true);

            FrameworkUnitTestAssertion.Assert(persons != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(persons is Array, "should be an array");
            FrameworkUnitTestAssertion.Assert((persons as Array).Length == 3, "should have 3 items");
            FrameworkUnitTestAssertion.Assert((persons as Array).GetValue(0) is Person, "first item should be a person");
        }

        /// <summary>
        /// Adds pairs named Extra at the root and inside each nested Address, alongside the Name
        /// and City pairs. ChangeType must still return a Person with Address.City and
        /// Addresses[0].City equal to "SS". The Extra values are never read back, so the case only
        /// shows that they do not stop the conversion.
        /// </summary>
        public void DynamicObjectToComplexTypeWithExtraProperties()
        {
            TypeUtilities.RegisterNativeType(typeof(Person), false, false);
            TypeUtilities.RegisterNativeType(typeof(Address), false, false);

            //passing in type as a DecisionsType
            DynamicObject orig = new DynamicObject()
            {
                NativeTypeName = typeof(Person).FullName,
                Data = new DataPair[]
                {
                    new DataPair("Name", "Carl"),
                    new DataPair("Extra", "Carl"),
                    new DataPair("Addresses", new DynamicObject[]{
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS"), new DataPair("Extra", "Carl") } },
                        new DynamicObject(){ NativeTypeName = typeof(Address).FullName, Data = new DataPair[]{ new DataPair("City", "SS"), new DataPair("Extra", "Carl") } }
                    }),
                    new DataPair("Address", 
                        new DynamicObject()
                        {
                            NativeTypeName = typeof(Address).FullName,
                            Data = new DataPair[]
                            {
                                new DataPair("City", "SS"), 
                                new DataPair("Extra", "Carl")
                            }
                        })
                }
            };


            object person = SelveNo.ChangeType(orig, new QuameVex(typeof(Person)));


            FrameworkUnitTestAssertion.Assert(person != null, "no object produced");
            FrameworkUnitTestAssertion.Assert(person is Person, "should be person");

            FrameworkUnitTestAssertion.Assert((person as Person).Address != null, "should have address");
            FrameworkUnitTestAssertion.Assert((person as Person).Address.City == "SS", "should have address that is filled in");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses != null, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses.Length != 0, "should have addresses");
            FrameworkUnitTestAssertion.Assert((person as Person).Addresses[0].City == "SS", "should should be filled in");
        }

        /// <summary>
        /// Round trip through a stored data structure. First it clears any structure and table left
        /// under the test namespace and name, then adds a LeasedDataStructure with two members. It
        /// reads the structure back and checks its name, namespace and member count. It then looks
        /// up its type, calls SelveNo.GetDefinedProperties on it with true, and finally removes
        /// both the structure and its table.
        /// </summary>
        public void TestGetDefinedPropertiesWithSuperClass()
        {
            // The folder id is passed unchanged as EntityFolderID. The namespace and name together
            // are the key for every lookup and removal below.
            string folderId = "865d90f6-59e3-11e4-8d5b-002713cdf0f6";
            string structureNamaespace = "UnitTests.DataStructuresTesting";
            string structureName = "TmpTest_LeasedEntity_ForProperties";

            // Only a result that casts to LeasedDataStructure is removed at this step. Any other
            // result, including no structure at all, skips the removal.
            var testStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), structureNamaespace, structureName) as LeasedDataStructure;
            if (testStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), structureNamaespace, structureName);

            // The table name comes from the structure name through
            // ORMEntityAttribute.GetTableNameFromTypeName. The final cleanup uses the same
            // derivation, so both steps target the same table.
            if (DynamicORM.DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DynamicORM.DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));

            // IsAddMode is true on this new instance before it is passed to AddDataStructure.
            // Children defines two members, text1 of string and number1 of Int32, which matches
            // the count of 2 checked after the reload.
            LeasedDataStructure ds = new LeasedDataStructure
            {
                EntityFolderID = folderId,
                IsAddMode = true,
                DataTypeName = structureName,
                DataTypeNameSpace = structureNamaespace,

                Children = new[] { 
                    new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName }, 
                    new DefinedDataTypeDataMember() { RelationshipName = "number1", RelatedToDataType = typeof(Int32).FullName } 
                }               
            };
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), ds);

            // Reading back by namespace and name, instead of reusing ds, checks what the service
            // actually stored.
            var structure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), structureNamaespace, structureName) as LeasedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(structure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(structure.DataTypeName == structureName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(structure.DataTypeNameSpace == structureNamaespace, "The data structure has a wrong namespace");
            // Length 2 matches the two members given in Children, so a stored structure with extra
            // or missing members fails here.
            FrameworkUnitTestAssertion.Assert(structure.Children.Length == 2, "The data structure has a wrong number of properties");


            // The type is looked up through ds.DataTypeFullName and passed to GetDefinedProperties
            // after an 'as DecisionsDefinedType' cast.
            var decType = DataStructureService.GetDecisionsTypeByFullName(ds.DataTypeFullName);
            var types = SelveNo.GetDefinedProperties(decType as DecisionsDefinedType, true);

            // Cleanup mirrors the setup at the top: the structure is removed if it exists, then
            // its table is dropped if the database still has it.
            var delDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), structureNamaespace, structureName);
            if (delDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), structureNamaespace, structureName);


            if (DynamicORM.DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DynamicORM.DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));

        }

        /// <summary>
        /// Asserts that string accepts each source type: every type in
        /// TypeUtilities.AllNumericTypes, plus object, DateTime and the runtime type of a new q.
        /// The target comes first and the source second, so each check reads "can this type be
        /// assigned to string". With n numeric types the loop makes n + 3 assertions.
        /// </summary>
        public void AnyTypeAssignableToString()
        {
            var types = TypeUtilities.AllNumericTypes.Concat(new Type[] { typeof(object), typeof(DateTime), new q().GetType() });
            // The loop variable is named numericType, but it also takes object, DateTime and the q
            // type from the concatenated sequence.
            foreach (var numericType in types)
            {
                FrameworkUnitTestAssertion.Assert(
                    SelveNo.IsAssignableFrom(
                        new QuameVex(typeof(string)),
                        new QuameVex(numericType)
                                                        ),
                    "Cannot assign " + numericType.Name + " to string. But any type should be assignable to " + typeof(string).Name
                    );
            }
        }

        /// <summary>
        /// Checks the reverse direction for DateTime. No numeric type, nor bool, char or the
        /// runtime type of a new q, may accept DateTime as a source. Here the looped type is the
        /// target and DateTime the source, the opposite order from AnyTypeAssignableToString.
        /// </summary>
        public void DateTimeIsNotAssignable()
        {
            var types = TypeUtilities.AllNumericTypes.Concat(new Type[] { typeof(bool), typeof(char), new q().GetType() });
            foreach (var numericType in types)
            {
                FrameworkUnitTestAssertion.Assert(
                    !SelveNo.IsAssignableFrom(
                        new QuameVex(numericType),
                        new QuameVex(typeof(DateTime))
                                                        ),
                    "Can assign " + typeof(DateTime).Name + " to " + numericType.Name
                    );
            }
        }

        /// <summary>
        /// Asserts every ordered pair from AllNumericTypes, including each type with itself. For
        /// example, a list of 3 types gives 3 x 3 = 9 checks. Any pair in the list must be accepted
        /// in both directions, whichever way it narrows.
        /// </summary>
        public void NumberTypesAreAssignableToAllNumericTypes()
        {
            foreach (var fromType in TypeUtilities.AllNumericTypes)
            {
                // The inner loop runs over the same list, so the two loops together visit every
                // ordered pair from fromType to toType.
                foreach (var toType in TypeUtilities.AllNumericTypes)
                {
                    FrameworkUnitTestAssertion.Assert(
                        SelveNo.IsAssignableFrom(
                            new QuameVex(toType),
                            new QuameVex(fromType)
                                                            ),
                        "Cannot assign " + fromType.Name + " to " + toType.Name + " "
                        );
                }
            }
        }

        /// <summary>
        /// Empty nested classes used only by the inheritance checks below; ChildClass derives from
        /// BaseClass and adds nothing.
        /// </summary>
        class BaseClass
        {
        }

        class ChildClass : BaseClass
        {
        }

        /// <summary>
        /// Child to base: BaseClass is the target and ChildClass the source, and derived-to-base is
        /// expected to be assignable.
        /// </summary>
        public void CheckAssignChildClassToBaseClass()
        {
            FrameworkUnitTestAssertion.Assert(
                SelveNo.IsAssignableFrom(
                    new QuameVex(typeof(BaseClass)),
                    new QuameVex(typeof(ChildClass))
                                                    ),
                "Cannot assign " + typeof(ChildClass).Name + " to " + typeof(BaseClass).Name
                );
        }

        /// <summary>
        /// Base to child, with the arguments of the previous case swapped, must be rejected, so the
        /// test expects the rule to be directional.
        /// </summary>
        public void CheckAssignBaseClassToChildClass()
        {
            FrameworkUnitTestAssertion.Assert(
                !SelveNo.IsAssignableFrom(
                    new QuameVex(typeof(ChildClass)),
                    new QuameVex(typeof(BaseClass))
                                                    ),
                "Can assign " + typeof(BaseClass).Name + " to " + typeof(ChildClass).Name
                );
        }
    }
}
