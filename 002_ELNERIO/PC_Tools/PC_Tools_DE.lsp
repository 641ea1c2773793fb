; The point-cloud tools, DE.
(princ)
