/*
 * A BinaryWriter over an UnboundStream with chainable helpers that lay out vectors, rigidbody
 * state, parts, ships, the camera, asteroids and cases in a fixed field order. Lists are prefixed
 * by their count. FlushAndReturn fetches the bytes, and a reader must take fields back in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WriterWrapper : BinaryWriter
{
	public readonly UnboundStream output;

	public WriterWrapper(UnboundStream output) : base(output)
	{
		this.output = output;
	}

	public WriterWrapper() : this(new UnboundStream())
	{
	}

	public WriterWrapper WriteVector2(Vector2 vec)
	{
		this.Write(vec.x);
		this.Write(vec.y);
		return this;
	}

	/// <summary>
	/// Six floats: position x, y, velocity x, y, rotation and angular velocity, 24 bytes in all.
	/// </summary>
	public WriterWrapper WriteRigidbody2D(Rigidbody2D rb)
	{
		this.WriteVector2(rb.position);
		this.WriteVector2(rb.velocity);
		this.Write(rb.rotation);
		this.Write(rb.angularVelocity);
		return this;
	}

	public WriterWrapper WriteVector2i(Vector2i vec)
	{
		this.Write(vec.x);
		this.Write(vec.y);
		return this;
	}

	/// <summary>
	/// The code name is written length-prefixed, as BinaryWriter does for strings, then tier level
	/// and health.
	/// </summary>
	private WriterWrapper WriteUniversalPart(PartBase part)
	{
		this.Write(part.GetCodeName());
		this.Write(part.GetTier().level);
		this.Write(part.health);
		return this;
	}

	/// <summary>
	/// A loose part carries world body state where a ship part carries its cell and rotation; both
	/// end with the part's own SerializeSpecificData output.
	/// </summary>
	public WriterWrapper WriteLonePart(PartBase partCode)
	{
		this.WriteUniversalPart(partCode);
		this.WriteRigidbody2D(partCode.GetComponent<Rigidbody2D>());
		partCode.SerializeSpecificData(this);
		return this;
	}

	public WriterWrapper WriteLoneParts(LinkedList<PartBase> parts)
	{
		int count = parts.Count;
		this.Write(count);
		foreach (PartBase partCode in parts)
		{
			this.WriteLonePart(partCode);
		}
		return this;
	}

	public WriterWrapper WriteShipPart(PartBase partCode)
	{
		this.WriteUniversalPart(partCode);
		this.WriteVector2i(partCode.partPos);
		this.Write(partCode.rot);
		partCode.SerializeSpecificData(this);
		return this;
	}

	public byte[] FlushAndReturn()
	{
		return this.output.FlushAndReturn();
	}

	public WriterWrapper WriteEnemyShip(Ship shipCode)
	{
		this.WriteRigidbody2D(shipCode.GetComponent<Rigidbody2D>());
		this.Write(shipCode.parts.Count);
		// Each record holds its own cell, so the order in which the dictionary yields parts does
		// not affect reading.
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in shipCode.parts)
		{
			this.WriteShipPart(keyValuePair.Value);
		}
		// The AI's aggressive flag and the bounty after the parts are all that set this layout
		// apart from WritePlayerShip.
		this.Write(shipCode.GetComponent<AI>().aggressive);
		this.Write(shipCode.bounty);
		return this;
	}

	public WriterWrapper WriteEnemyShips(LinkedList<Ship> ships)
	{
		int count = ships.Count;
		this.Write(count);
		foreach (Ship shipCode in ships)
		{
			this.WriteEnemyShip(shipCode);
		}
		return this;
	}

	public WriterWrapper WritePlayerShip(Ship shipCode)
	{
		this.WriteRigidbody2D(shipCode.GetComponent<Rigidbody2D>());
		this.Write(shipCode.parts.Count);
		foreach (KeyValuePair<Vector2i, PartBase> keyValuePair in shipCode.parts)
		{
			this.WriteShipPart(keyValuePair.Value);
		}
		return this;
	}

	public WriterWrapper WriteChaseCam(ChaseCam cam)
	{
		this.WriteVector2(cam.regularPos);
		this.WriteVector2(cam.vel);
		return this;
	}

	public WriterWrapper WriteAsteroid(Asteroid asteroid)
	{
		this.Write(asteroid.GetSize());
		this.Write(asteroid.skinID);
		this.Write(asteroid.health);
		this.WriteRigidbody2D(asteroid.GetComponent<Rigidbody2D>());
		Item.SerializeItem(this, null);
		return this;
	}

	public WriterWrapper WriteAsteroids(Asteroid[] asteroids)
	{
		this.Write(asteroids.Length);
		foreach (Asteroid asteroid in asteroids)
		{
			this.WriteAsteroid(asteroid);
		}
		return this;
	}

	public WriterWrapper WriteCases(Case[] cases)
	{
		int count = cases.Length;
		this.Write(count);
		foreach (Case caseCode in cases)
		{
			this.WriteCase(caseCode);
		}
		return this;
	}

	public WriterWrapper WriteCase(Case caseCode)
	{
		// transform.position is a Vector3; its z is dropped when it becomes a Vector2.
		this.WriteVector2(caseCode.transform.position);
		Item.SerializeItem(this, caseCode.prize);
		this.Write(caseCode.respins);
		this.Write(caseCode.claimed);
		return this;
	}
}
