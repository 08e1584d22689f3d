/*
 * Holds postal addresses: Address is a value type whose equality, hashing and validation look at
 * its string fields, and Addresses keeps a list of distinct addresses plus the one added last.
 * AddAddress checks an address with IsValide, appends it only when no equal one is already stored,
 * and always makes it the current one. Because equality compares values, two separately built
 * addresses with the same seven strings count as one entry.
 */
using System;
using System.Collections.Generic;
using UserData.Settings;

public class Addresses
{
    public Address CurrentAddress { get; private set; }

    public List<Address> All { get; set; }

    public Addresses()
    {
        // For a struct, new Address() with no arguments gives the default value, not the
        // constructor with optional parameters, so every string here starts as null rather than
        // empty.
        CurrentAddress = new Address();
        All = new List<Address>();
    }

    public void AddAddress(Address addr)
    {
        // An invalid address throws ArgumentOutOfRangeException, whose message is built with
        // ToString, before anything is stored.
        if (!addr.IsValide())
        {
            throw new ArgumentOutOfRangeException(addr + " is no valid address");
        }

        // Uses the by-value != operator, so a duplicate is not added again but still becomes the
        // current address below.
        if(All.TrueForAll(c=> c != addr))
        {
            All.Add(addr);
        }
        CurrentAddress = addr;
    }
}

// Address type
public struct Address
{
    #region Properties
    public string FullName { get; set; }
    public string Country { get; set; }
    public string City { get; set; }
    public string AddressLine { get; set; }
    public string State { get; set; }
    public string ZipCode { get; set; }
    public string Email { get; set; }
    #endregion

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        return obj is Address && Equals((Address)obj);
    }
    
    public override int GetHashCode()
    {
        unchecked
        {
            // Combines the seven fields in order, multiplying by 397 before each XOR; unchecked
            // lets the product wrap on overflow, and a null field adds 0.
            int hashCode = (FullName != null ? FullName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Country != null ? Country.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (City != null ? City.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (AddressLine != null ? AddressLine.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (State != null ? State.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (ZipCode != null ? ZipCode.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Email != null ? Email.GetHashCode() : 0);
            return hashCode;
        }
    }

    public Address(string fullName = "", string country = "", string city = "", string addressline = "", string state = "", string zipcode = "", string email = "")
    {
        FullName = fullName;
        Country = country;
        City = city;

        AddressLine = addressline;
        State = state;
        ZipCode = zipcode;
        Email = email;
    }

    public static bool operator ==(Address one, Address two)
    {
        return  one.FullName == two.FullName &&
                one.City == two.City &&
                one.Country == two.Country &&
                one.AddressLine == two.AddressLine &&
                one.State == two.State &&
                one.ZipCode == two.ZipCode &&
                one.Email == two.Email;
    }

    public static bool operator !=(Address one, Address two)
    {
        return one.FullName != two.FullName ||
               one.City != two.City ||
               one.Country != two.Country ||
               one.AddressLine != two.AddressLine ||
               one.State != two.State ||
               one.ZipCode != two.ZipCode ||
               one.Email != two.Email;
    }

    /// <summary>
    /// Requires FullName, City, Country, AddressLine, State and ZipCode to have at least two
    /// characters each; Email is not checked. For example, a ZipCode of "1" returns false.
    /// </summary>
    public bool IsValide()
    {
        if (FullName == null || FullName.Length < 2)
        {
            return false;
        }
        if (City.Length < 2)
        {
            return false;
        }
        if (Country.Length < 2)
        {
            return false;
        }

        if (AddressLine.Length < 2)
        {
            return false;
        }

        if (State.Length < 2)
        {
            return false;
        }
        if (ZipCode.Length < 2)
        {
            return false;
        }
        if (FullName.Length < 2)
        {
            return false;
        }
        
        return true;
    }

    public bool Equals(Address obj)
    {
        return FullName == obj.FullName &&
               City == obj.City &&
               Country == obj.Country &&
               AddressLine == obj.AddressLine &&
               State == obj.State &&
               ZipCode == obj.ZipCode &&
               Email == obj.Email;
    }

    public override string ToString()
    {
        // Fields appear as zip code, country, state, city, address line, email, full name,
        // separated by a comma and a space.
        return ZipCode + ", " + Country + ", " + State + ", " + City + ", " + AddressLine + ", " + Email + ", " + FullName;
    }
}
