; Loads the plug-in's LISP tools; the Options dialog switches the language file.
(setq PC:Dir (vl-filename-directory (findfile "Load.lsp")))
(load (strcat PC:Dir "/PC_Tools/PC_Tools_EN.lsp"))
(load (strcat PC:Dir "/PC_Tools/LoadCloud.lsp"))
(princ)
