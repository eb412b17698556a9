/*
 * Event data carrying a RoboJetsPlayerObject. AddPlayerExplosion reads the player's position,
 * velocity and colour to place the explosion and the death particles.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using BulletCircus;
using BulletMLLib;
using CellSpacePartition;
using FilenameBuddy;
using FlockBuddy;
using GameDonkey;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using BasicPrimitiveBuddy;
using RenderBuddy;
using StateMachineBuddy;
using XmlBuddy;
using System;
using ParticleBuddy;
using GameTimer;

namespace RoboJetsLib
{
	public class RobotEventArgs : EventArgs
	{
		public RobotEventArgs(RoboJetsPlayerObject dude)
		{
			Player = dude;
		}
		public RoboJetsPlayerObject Player
		{
			get;
			set;
		}
	}
}
