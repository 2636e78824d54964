// The start: opens the menu and plays the game from the lines typed on standard input.
var game = new Game();
for (var line = System.Console.ReadLine(); line != null; line = System.Console.ReadLine())
	game.Run(line);
