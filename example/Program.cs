// The host's part: loads the scene, then plays each line of standard input.
using System;

var scene = new SampleScene();
// Runs until standard input ends; each report already ends its lines.
for (string line; (line = Console.ReadLine()) != null;)
    Console.Write(scene.Play(line));
