// The start: boots the game's first scene and runs the frame loop, as the Unity player would.
//   dotnet run --project host                 main menu
//   dotnet run --project host -- --server     dedicated server, headless; its console reads standard input
//   --steam                                   a Steam build: hosting makes a Steam lobby, joining browses lobbies
//   --frames N                                stop after N frames
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        bool _server = Array.IndexOf(args, "--server") >= 0;
        int _framesAt = Array.IndexOf(args, "--frames");
        long _frames = _framesAt >= 0 ? long.Parse(args[_framesAt + 1]) : long.MaxValue;

        GameScene.Boot(_server, null, Array.IndexOf(args, "--steam") >= 0);
        bool _served = false;
        for (long i = 0; i < _frames && !StandIn.QuitRequested; i++)
        {
            StandIn.Frame(0.02f);
            Thread.Sleep(20);
            // the dedicated server ends with its server (/shutdown)
            if (_server && Mirror.NetworkServer.active) _served = true;
            else if (_server && _served) break;
        }
        return 0;
    }
}
