using System;
using dSPACE.Common.BusData.Model.Interfaces;

/*
   Base class for predicates which compare a dereferenced value of a
   reference element with a given value.
*/
internal abstract class DerefPredicate<R, D>
{
	/// <summary>
	/// The value every IsMatch implementation compares against; set once in the constructor.
	/// </summary>
	protected D m_DerefValue;

	protected abstract bool IsMatch(R refValue);

	public Predicate<R> Match
	{
		get
		{
			// A new delegate is built on each read, so two reads do not give reference-equal
			// predicates.
			return new Predicate<R>(IsMatch);
		}
	}

	public DerefPredicate(D derefValue)
	{
		m_DerefValue = derefValue;
	}
}

/*
   Matches the PDU triggerings which trigger the given PDU.
*/
internal class IsPDUTriggered : DerefPredicate<IIPDUTriggering, IIPDU>
{
	public IsPDUTriggered(IIPDU derefValue) : base(derefValue)
	{
	}

	protected override bool IsMatch(IIPDUTriggering refValue)
	{
		if (refValue != null)
		{
			// Compares by reference, so an equal but distinct PDU object does not match.
			return refValue.IPDU == m_DerefValue;
		}
		// A null triggering never matches, so lists holding null entries can be searched.
		return false;
	}
}
